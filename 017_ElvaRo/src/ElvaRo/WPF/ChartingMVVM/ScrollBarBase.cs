/*
 * Implements a chart scroll bar whose settings live both in WPF dependency properties and in
 * mirrored m_ fields: the coerce and change callbacks keep Minimum below Maximum, keep Value
 * inside them, copy each accepted value into its field and invalidate the chart. Pointer input
 * arrives through InteractiveDeviceStateChanged, which acts on the part IsPositionOver last
 * recorded in m_buttonState (up button, down button, thumb or track) to step, page or drag the
 * value. HandleWheel and HandleKey do the same for the wheel and for keys. Each user step first
 * goes through RaiseScroll, which skips a repeat of the last arguments and lets a Scroll handler
 * replace the new value, and is then committed by SetValueInternal. A dispatcher timer replays a
 * held press, and the owned styling objects are built with defaults, re-parented to the bar, and
 * replaced or disposed by the Set and CreateDefault methods.
 */
using System;
using System.Collections.Generic;
using System.Windows;

using ElvaRo.RenderingDefinitions;
using ElvaRo.WPF.ChartingMVVM.Views;

namespace ElvaRo.WPF.ChartingMVVM
{
    /// <summary>
    /// Vertical/Horizontal scroll bar. Values use unsigned 64-bit integer value range.
    /// </summary>
    ///
    [Serializable]
    [System.ComponentModel.Description("Vertical/Horizontal scroll bar. Values use unsigned 64-bit integer value range.")]
    public class ScrollBarBase : DraggableObject
    {
        #region ScrollBarButtonState enum
        /// <summary>
        /// The part of the bar under the pointer. IsPositionOver resets it to none and then sets
        /// it, and InteractiveDeviceStateChanged branches on it; scrollArea means inside the bar
        /// bounds but not on a button or the thumb.
        /// </summary>
        internal enum ScrollBarButtonState
        {
            none,
            upButton,
            downButton,
            scrollBox,
            scrollArea
        }
        #endregion

        #region ChangedByUser enum
        /// <summary>
        /// The user action in progress. While it is not none, InteractiveDeviceStateChanged returns
        /// true, and the button and track branches only run when it is none or their own marker, so
        /// one action cannot start another mid-way.
        /// </summary>
        internal enum ChangedByUser
        {
            none,
            buttonUpClicked,
            buttonDownClicked,
            scrollBoxDragged,
            scrollAreaClicked,
            /// <summary>
            /// Set by HandleWheel and cleared at the start of the next event that is not a wheel
            /// event, so it never blocks a following click.
            /// </summary>
            wheelScrolled
        }
        #endregion

        #region Delegate and event

        /// <summary>
        /// The delegate to use for handlers that receive the Scroll event.
        /// </summary>
        [System.ComponentModel.Description("The delegate to use for handlers that receive the Scroll event.")]
        public delegate void ScrollEventHandler(object sender, ScrollEventArgs e);

        /// <summary>
        /// Occurs when the scroll bar thumb has been moved.
        /// </summary>
        [System.ComponentModel.Description("Occurs when the scroll bar thumb has been moved.")]
        public event ScrollEventHandler Scroll
        {
            // Adds the handler without a lock: it builds the combined delegate from the value just
            // read and retries until no other thread replaced the field in between.
            add
            {
                ScrollEventHandler previous;
                ScrollEventHandler current = m_scrollHandler;
                do
                {
                    previous = current;
                    // CompareExchange writes the combined delegate only if the field still holds
                    // previous, and returns what the field held; a different return value means
                    // another thread won the race, so the loop repeats with that newer delegate.
                    current = System.Threading.Interlocked.CompareExchange(ref m_scrollHandler, Delegate.Combine(previous, value) as ScrollEventHandler, previous);
                } while (current != (object)previous);
            }
            // Same retry loop as add, with Delegate.Remove; removing a handler that was never
            // added leaves the delegate as it was.
            remove
            {
                ScrollEventHandler previous;
                ScrollEventHandler current = m_scrollHandler;
                do
                {
                    previous = current;
                    current = System.Threading.Interlocked.CompareExchange(ref m_scrollHandler, Delegate.Remove(previous, value) as ScrollEventHandler, previous);
                } while (current != (object)previous);
            }
        }

        #endregion

        #region Dependency properties

        /// <summary>
        /// Gets or sets if scrollbar is visible or not. This is a dependency property.
        /// </summary>
        [System.ComponentModel.Description("Gets or sets if scrollbar is visible or not. This is a dependency property.")]
        public bool Visible
        {
            get { return (bool)GetValue(VisibleProperty); }
            set { SetValue(VisibleProperty, value); }
        }

        /// <summary>
        /// Gets or sets if scrollbar is enabled or not. This is a dependency property.
        /// </summary>
        [System.ComponentModel.Description("Gets or sets if scrollbar is enabled or not. This is a dependency property.")]
        public bool Enabled
        {
            get { return (bool)GetValue(EnabledProperty); }
            set { SetValue(EnabledProperty, value); }
        }

        /// <summary>
        /// Gets or sets repeat interval when user interactive device primary button is kept down, in milliseconds. This is a dependency property.
        /// </summary>
        [System.ComponentModel.Description("Gets or sets repeat interval when user interactive device primary button is kept down, in milliseconds. This is a dependency property.")]
        public int RepeatIntervalMs
        {
            get { return (int)GetValue(RepeatIntervalMsProperty); }
            // The stored value is coerced to at least 1 ms; it sets the delay between repeats,
            // while the first repeat after a press always waits 300 ms.
            set { SetValue(RepeatIntervalMsProperty, value); }
        }

        /// <summary>
        /// Gets or sets minimum value. This is a dependency property.
        /// </summary>
        [System.ComponentModel.Description("Gets or sets minimum value. This is a dependency property.")]
        public double Minimum
        {
            get { return (double)GetValue(MinimumProperty); }
            // CoerceMinimum keeps the stored value at least 1 below Maximum, and may raise the
            // internal value field to the new minimum.
            set { SetValue(MinimumProperty, value); }
        }

        /// <summary>
        /// Gets or sets maximum value. This is a dependency property.
        /// </summary>
        [System.ComponentModel.Description("Gets or sets maximum value. This is a dependency property.")]
        public double Maximum
        {
            get { return (double)GetValue(MaximumProperty); }
            set { SetValue(MaximumProperty, value); }
        }

        /// <summary>
        /// Gets or sets value. This is a dependency property.
        /// </summary>
        [System.ComponentModel.Description("Gets or sets value. This is a dependency property.")]
        public double Value
        {
            get { return (double)GetValue(ValueProperty); }
            // CoerceScrollValue clamps the stored value into Minimum..Maximum, so with Maximum 100
            // a request of 150 stores 100.
            set { SetValue(ValueProperty, value); }
        }

        /// <summary>
        /// Gets or sets small change. This is a dependency property.
        /// </summary>
        [System.ComponentModel.Description("Gets or sets small change. This is a dependency property.")]
        public double SmallChange
        {
            get { return (double)GetValue(SmallChangeProperty); }
            // Coerced against the current LargeChange, so when both must grow, set LargeChange
            // first: with 1/10, asking for SmallChange 20 stores 10, and a later LargeChange 50
            // does not restore the 20.
            set { SetValue(SmallChangeProperty, value); }
        }

        /// <summary>
        /// Gets or sets large change. This is a dependency property.
        /// </summary>
        [System.ComponentModel.Description("Gets or sets large change. This is a dependency property.")]
        public double LargeChange
        {
            get { return (double)GetValue(LargeChangeProperty); }
            // Coerced into 1..Maximum + 1 and never below SmallChange.
            set { SetValue(LargeChangeProperty, value); }
        }

        /// <summary>
        /// Gets or sets user interactive device wheel change. Increment or decrement when wheel has scrolled over the scroll bar. This is a dependency property.
        /// </summary>
        [System.ComponentModel.Description("Gets or sets user interactive device wheel change. Increment or decrement when wheel has scrolled over the scroll bar. This is a dependency property.")]
        public double WheelChange
        {
            get { return (double)GetValue(WheelChangeProperty); }
            // Not coerced: any double is accepted and used directly as the wheel step.
            set { SetValue(WheelChangeProperty, value); }
        }

        /// <summary>
        /// Gets or sets background fill. This is a dependency property.
        /// </summary>
        [System.ComponentModel.Description("Gets or sets background fill. This is a dependency property.")]
        public Fill BackgroundFill
        {
            get { return (Fill)GetValue(BackgroundFillProperty); }
            set { SetValue(BackgroundFillProperty, value); }
        }

        /// <summary>
        /// Gets or sets if scrollbar is listening to key presses or not. This is a dependency property.
        /// </summary>
        [System.ComponentModel.Description("Gets or sets if scrollbar is listening to key presses or not. This is a dependency property.")]
        [System.ComponentModel.DefaultValue(true)]
        public bool KeyControlEnabled
        {
            // The DefaultValue attribute matches the default true given at registration below.
            get { return (bool)GetValue(KeyControlEnabledProperty); }
            set { SetValue(KeyControlEnabledProperty, value); }
        }

        /// <summary>
        /// Gets or sets key control focus rectangle line style. This is a dependency property.
        /// </summary>
        [System.ComponentModel.Description("Gets or sets key control focus rectangle line style. This is a dependency property.")]
        public LineStyle KeyControlFocus
        {
            get { return (LineStyle)GetValue(KeyControlFocusProperty); }
            set { SetValue(KeyControlFocusProperty, value); }
        }

        /// <summary>
        /// Gets or sets size. This is a dependency property.
        /// </summary>
        [System.ComponentModel.Description("Gets or sets size. This is a dependency property.")]
        public SizeDoubleXY Size
        {
            get { return (SizeDoubleXY)GetValue(SizeProperty); }
            set { SetValue(SizeProperty, value); }
        }

        /// <summary>
        /// Gets or sets offset from position set by Alignment property. This is a dependency property.
        /// </summary>
        [System.ComponentModel.Description("Gets or sets offset from position set by Alignment property. This is a dependency property.")]
        public PointIntXY Offset
        {
            get { return (PointIntXY)GetValue(OffsetProperty); }
            set { SetValue(OffsetProperty, value); }
        }

        /// <summary>
        /// Gets or sets border around the bar. This is a dependency property.
        /// </summary>
        [System.ComponentModel.Description("Gets or sets border around the bar. This is a dependency property.")]
        public Border Border
        {
            get { return (Border)GetValue(BorderProperty); }
            set { SetValue(BorderProperty, value); }
        }

        /// <summary>
        /// Gets or sets button options. This is a dependency property.
        /// </summary>
        [System.ComponentModel.Description("Gets or sets button options. This is a dependency property.")]
        public ScrollButtonOptions ButtonOptions
        {
            get { return (ScrollButtonOptions)GetValue(ButtonOptionsProperty); }
            set { SetValue(ButtonOptionsProperty, value); }
        }

        /// <summary>
        /// Gets or sets scroll box options. This is a dependency property.
        /// </summary>
        [System.ComponentModel.Description("Gets or sets scroll box options. This is a dependency property.")]
        public ScrollThumbOptions ScrollThumbOptions
        {
            get { return GetValue(ScrollThumbOptionsProperty) as ScrollThumbOptions; }
            set { SetValue(ScrollThumbOptionsProperty, value); }
        }

        /// <summary>
        /// Dependency object that is used to register Visible property and callbacks.
        /// </summary>
        public static readonly System.Windows.DependencyProperty VisibleProperty =
            System.Windows.DependencyProperty.Register("Visible", typeof(bool), typeof(ScrollBarBase),
            new System.Windows.PropertyMetadata(true, OnVisibleChanged));

        /// <summary>
        /// Dependency object that is used to register EnabledProperty and callbacks.
        /// </summary>
        public static readonly System.Windows.DependencyProperty EnabledProperty =
            System.Windows.DependencyProperty.Register("Enabled", typeof(bool), typeof(ScrollBarBase),
            new System.Windows.PropertyMetadata(true, OnEnabledChanged));

        /// <summary>
        /// Dependency object that is used to register RepeatIntervalMsProperty and callbacks.
        /// </summary>
        public static readonly System.Windows.DependencyProperty RepeatIntervalMsProperty =
            ChartNode.RegisterDependencyProperty<int, ScrollBarBase>(
            "RepeatIntervalMs",
            100,
            OnRepeatIntervalMsChanged,
            CoerceRepeatIntervalMs,
            null);

        /// <summary>
        /// Called when the Visible property has changed.
        /// </summary>
        internal static void OnVisibleChanged(DependencyObject d,
            DependencyPropertyChangedEventArgs e)
        {
            // The field copy is what InteractiveDeviceStateChanged and HandleKey test; the early
            // return skips the redraw when the value is unchanged.
            ScrollBarBase scrollBar = (ScrollBarBase)d;
            if (scrollBar.m_bVisible == (bool)e.NewValue)
                return;
            scrollBar.m_bVisible = (bool)e.NewValue;

            // Visibility changes the drawn output, so the chart is invalidated with the same flag
            // every visual property here uses.
            scrollBar.InvalidateChart(512, null);
        }

        /// <summary>
        /// Called when the Enabled property has changed.
        /// </summary>
        internal static void OnEnabledChanged(DependencyObject d,
            DependencyPropertyChangedEventArgs e)
        {
            // Mirrors Enabled into m_bEnabled, which gates all pointer and key handling; an
            // unchanged value returns without a redraw.
            ScrollBarBase scrollBar = (ScrollBarBase)d;
            if (scrollBar.m_bEnabled == (bool)e.NewValue)
                return;
            scrollBar.m_bEnabled = (bool)e.NewValue;

            scrollBar.InvalidateChart(512, null);
        }

        /// <summary>
        /// Called when the RepeatIntervalMs property has changed.
        /// </summary>
        internal static void OnRepeatIntervalMsChanged(DependencyObject d,
            DependencyPropertyChangedEventArgs e)
        {
            // The coerced interval only takes effect at the next timer tick, which copies
            // m_iRepeatIntervalMs into the timer interval; a running timer is not restarted.
            int interval = (int)e.NewValue;
            var scrollBar = ((ScrollBarBase)d);
            scrollBar.m_iRepeatIntervalMs = interval;
        }

        /// <summary>
        /// Declaring callback that is used to set RepeatIntervalMsProperty.
        /// </summary>
        ///
        internal static object CoerceRepeatIntervalMs(DependencyObject d, object baseValue)
        {
            // Any interval below 1 is raised to 1, so 0 or -50 both become 1 ms.
            int interval = (int)baseValue;
            if (interval < 1)
                interval = 1;

            return interval;
        }

        /// <summary>
        /// Dependency object that is used to register MinimumProperty and callbacks.
        /// </summary>
        public static readonly System.Windows.DependencyProperty MinimumProperty =
            ChartNode.RegisterDependencyProperty<double, ScrollBarBase>(
            "Minimum",
            0.0,
            OnMinimumChanged,
            CoerceMinimum,
            null);

        /// <summary>
        /// Called when the Minimum property has changed.
        /// </summary>
        internal static void OnMinimumChanged(DependencyObject d,
            DependencyPropertyChangedEventArgs e)
        {
            // Stores the accepted minimum, then re-runs Maximum coercion against it and redraws; a
            // repeated value returns early.
            ScrollBarBase scrollBar = ((ScrollBarBase)d);
            double value = (double)e.NewValue;
            if (scrollBar.m_dMinimum == value)
                return;
            scrollBar.m_dMinimum = value;
            // CoerceMaximum reads m_dMinimum, so the field must already hold the new minimum
            // before Maximum is re-coerced.
            scrollBar.CoerceValue(MaximumProperty);
            scrollBar.InvalidateChart(512, null);
        }

        /// <summary>
        /// Declaring callback that is used to set MinimumProperty.
        /// </summary>
        ///
        internal static object CoerceMinimum(DependencyObject d, object baseValue)
        {
            // Pulls a minimum that reaches Maximum down to Maximum - 1: with Maximum 100, a
            // request of 150 becomes 99.
            ScrollBarBase scrollBar = (ScrollBarBase)d;
            double value = (double)baseValue;
            if (value >= scrollBar.m_dMaximum)
            {
                value = scrollBar.m_dMaximum - 1;
            }
            // If the current value lies below the accepted minimum, the value field is raised to
            // it here; with Value 50 and the 99 above, m_dValue becomes 99 while the Value
            // property itself is not written.
            if (scrollBar.m_dValue < value)
            {
                scrollBar.m_dValue = value;
            }
            return value;
        }

        /// <summary>
        /// Dependency object that is used to register MaximumProperty and callbacks.
        /// </summary>
        public static readonly System.Windows.DependencyProperty MaximumProperty =
            ChartNode.RegisterDependencyProperty<double, ScrollBarBase>(
            "Maximum",
            100.0,
            OnMaximumChanged,
            CoerceMaximum,
            null);

        /// <summary>
        /// Called when the Maximum property has changed.
        /// </summary>
        internal static void OnMaximumChanged(DependencyObject d,
            DependencyPropertyChangedEventArgs e)
        {
            // Stores the accepted maximum, then re-runs Minimum coercion against it and redraws; a
            // repeated value returns early.
            ScrollBarBase scrollBar = ((ScrollBarBase)d);
            double value = (double)e.NewValue;
            if (scrollBar.m_dMaximum == value)
                return;
            scrollBar.m_dMaximum = value;
            // CoerceMinimum reads m_dMaximum, so the field must already hold the new maximum
            // first.
            scrollBar.CoerceValue(MinimumProperty);
            scrollBar.InvalidateChart(512, null);
        }

        /// <summary>
        /// Declaring callback that is used to set MaximumProperty.
        /// </summary>
        ///
        internal static object CoerceMaximum(DependencyObject d, object baseValue)
        {
            ScrollBarBase scrollBar = (ScrollBarBase)d;
            double value = (double)baseValue;
            // A maximum at or below Minimum is pushed to Minimum + 1: with Minimum 20, a request
            // of 10 becomes 21.
            if (value <= scrollBar.m_dMinimum)
            {
                value = scrollBar.m_dMinimum + 1;
            }
            return value;
        }

        /// <summary>
        /// Dependency object that is used to register ValueProperty and callbacks.
        /// </summary>
        public static readonly System.Windows.DependencyProperty ValueProperty =
            ChartNode.RegisterDependencyProperty<double, ScrollBarBase>(
            "Value",
            0.0,
            OnValueChanged,
            CoerceScrollValue,
            null);

        /// <summary>
        /// Called when the Value property has changed.
        /// </summary>
        internal static void OnValueChanged(DependencyObject d,
            DependencyPropertyChangedEventArgs e)
        {
            // The "as" cast means a non-scroll-bar object passes through without effect.
            ScrollBarBase scrollBar = d as ScrollBarBase;
            if (scrollBar != null)
            {
                double value = (double)e.NewValue;

                // The field is updated even without a chart, so later input starts from the new
                // value.
                scrollBar.m_dValue = value;
                // ValueChanged is raised and the chart redrawn only while the chart reference is
                // valid.
                if (ElvaRo.Common.InternalExtensions.InternalExtensions.IsValidRef(scrollBar.m_chart, false))
                {
                    scrollBar.m_chart.RaiseEvent(scrollBar.m_valueChangedHandler, new object[] { scrollBar, null });
                    scrollBar.InvalidateChart(512, null);
                }
            }
        }

        /// <summary>
        /// Declaring callback that is used to set ValueProperty.
        /// </summary>
        ///
        internal static object CoerceScrollValue(DependencyObject d, object baseValue)
        {
            ScrollBarBase scrollBar = (ScrollBarBase)d;
            double value = (double)baseValue;
            // Clamps into Minimum..Maximum from the fields: with 0..100, -5 becomes 0 and 120
            // becomes 100.
            if (value < scrollBar.m_dMinimum)
                value = scrollBar.m_dMinimum;
            else if (value > scrollBar.m_dMaximum)
                value = scrollBar.m_dMaximum;
            return value;
        }

        /// <summary>
        /// Dependency object that is used to register SmallChangeProperty and callbacks.
        /// </summary>
        public static readonly System.Windows.DependencyProperty SmallChangeProperty =
            ChartNode.RegisterDependencyProperty<double, ScrollBarBase>(
            "SmallChange",
            1.0,
            OnSmallChangeChanged,
            CoerceSmallChange,
            null);

        /// <summary>
        /// Called when the SmallChange property has changed.
        /// </summary>
        internal static void OnSmallChangeChanged(DependencyObject d,
            DependencyPropertyChangedEventArgs e)
        {
            // Stores the accepted small step and redraws; an unchanged value returns early.
            ScrollBarBase scrollBar = ((ScrollBarBase)d);
            double value = (double)e.NewValue;
            if (scrollBar.m_dSmallChange == value)
                return;
            scrollBar.m_dSmallChange = value;
            scrollBar.InvalidateChart(512, null);
        }

        /// <summary>
        /// Declaring callback that is used to set SmallChangeProperty.
        /// </summary>
        ///
        internal static object CoerceSmallChange(DependencyObject d, object baseValue)
        {
            ScrollBarBase scrollBar = (ScrollBarBase)d;
            double value = (double)baseValue;
            // SmallChange never exceeds the current LargeChange: with LargeChange 10, a request of
            // 25 becomes 10.
            if (value > scrollBar.m_dLargeChange)
                value = scrollBar.m_dLargeChange;
            return value;
        }

        /// <summary>
        /// Dependency object that is used to register LargeChangeProperty and callbacks.
        /// </summary>
        public static readonly System.Windows.DependencyProperty LargeChangeProperty =
            ChartNode.RegisterDependencyProperty<double, ScrollBarBase>(
            "LargeChange",
            10.0,
            OnLargeChangeChanged,
            CoerceLargeChange,
            null);

        /// <summary>
        /// Called when the LargeChange property has changed.
        /// </summary>
        internal static void OnLargeChangeChanged(DependencyObject d,
            DependencyPropertyChangedEventArgs e)
        {
            // Stores the accepted large step and redraws; an unchanged value returns early.
            ScrollBarBase scrollBar = ((ScrollBarBase)d);
            double value = (double)e.NewValue;
            if (scrollBar.m_dLargeChange == value)
                return;
            scrollBar.m_dLargeChange = value;
            scrollBar.InvalidateChart(512, null);
        }

        /// <summary>
        /// Declaring callback that is used to set LargeChangeProperty.
        /// </summary>
        ///
        internal static object CoerceLargeChange(DependencyObject d, object baseValue)
        {
            // Three limits apply in order and the last wins: at most Maximum + 1, at least 1, and
            // at least SmallChange. With Maximum 100: 500 becomes 101, 0.5 becomes 1, and with
            // SmallChange 5 a request of 3 becomes 5.
            ScrollBarBase scrollBar = (ScrollBarBase)d;
            double value = (double)baseValue;
            if (value > scrollBar.m_dMaximum + 1)
                value = scrollBar.m_dMaximum + 1;
            if (value < 1)
                value = 1;
            if (value < scrollBar.m_dSmallChange)
                value = scrollBar.m_dSmallChange;
            return value;
        }

        /// <summary>
        /// Dependency object that is used to register WheelChangeProperty and callbacks.
        /// </summary>
        public static readonly System.Windows.DependencyProperty WheelChangeProperty =
            System.Windows.DependencyProperty.Register("WheelChange", typeof(double), typeof(ScrollBarBase),
            new System.Windows.PropertyMetadata(1.0, OnWheelChangeChanged));

        /// <summary>
        /// Called when the WheelChange property has changed.
        /// </summary>
        internal static void OnWheelChangeChanged(DependencyObject d,
            DependencyPropertyChangedEventArgs e)
        {
            // Stored for HandleWheel, which adds or subtracts it once per wheel event.
            double value = (double)e.NewValue;
            var scrollBar = ((ScrollBarBase)d);
            scrollBar.m_dMouseWheelChange = value;
        }

        /// <summary>
        /// Dependency object that is used to register BackgroundFillProperty and callbacks.
        /// </summary>
        public static readonly System.Windows.DependencyProperty BackgroundFillProperty =
            System.Windows.DependencyProperty.Register("BackgroundFill", typeof(Fill), typeof(ScrollBarBase),
            new System.Windows.PropertyMetadata(null, OnBackgroundFillChanged));

        /// <summary>
        /// Called when the BackgroundFill property has changed.
        /// </summary>
        internal static void OnBackgroundFillChanged(DependencyObject d,
            DependencyPropertyChangedEventArgs e)
        {
            ScrollBarBase scrollBar = (ScrollBarBase)d;
            Fill fill = (Fill)e.NewValue;
            // Skips only a repeat of the same non-null fill; a null fill reaches
            // SetBackgroundFill, which returns early when the field is already null and otherwise
            // builds a default fill.
            if (scrollBar.m_backgroundFill == fill && fill != null)
                return;
            scrollBar.SetBackgroundFill(fill);
            scrollBar.InvalidateChart(512, null);
        }

        /// <summary>
        /// Dependency object that is used to register KeyControlEnabledProperty and callbacks.
        /// </summary>
        public static readonly System.Windows.DependencyProperty KeyControlEnabledProperty =
            System.Windows.DependencyProperty.Register("KeyControlEnabled", typeof(bool), typeof(ScrollBarBase),
            new System.Windows.PropertyMetadata(true, OnKeyControlEnabledChanged));

        /// <summary>
        /// Called when the KeyControlEnabled property has changed.
        /// </summary>
        internal static void OnKeyControlEnabledChanged(DependencyObject d,
            DependencyPropertyChangedEventArgs e)
        {
            // Turning key control off also drops key focus and redraws, which removes the focus
            // rectangle; turning it on leaves focus as it was.
            ScrollBarBase scrollBar = (ScrollBarBase)d;
            if (scrollBar.m_bKeyControlEnabled == (bool)e.NewValue)
                return;
            scrollBar.m_bKeyControlEnabled = (bool)e.NewValue;
            if (!scrollBar.m_bKeyControlEnabled)
            {
                scrollBar.m_bHasKeyFocus = false;
                scrollBar.InvalidateChart(512, null);
            }
        }

        /// <summary>
        /// Dependency object that is used to register KeyControlFocusProperty and callbacks.
        /// </summary>
        public static readonly System.Windows.DependencyProperty KeyControlFocusProperty =
            System.Windows.DependencyProperty.Register("KeyControlFocus", typeof(LineStyle), typeof(ScrollBarBase),
            new System.Windows.PropertyMetadata(null, OnKeyControlFocusChanged));

        /// <summary>
        /// Called when the KeyControlFocus property has changed.
        /// </summary>
        internal static void OnKeyControlFocusChanged(DependencyObject d,
            DependencyPropertyChangedEventArgs e)
        {
            ScrollBarBase scrollBar = (ScrollBarBase)d;
            LineStyle lineStyle = (LineStyle)e.NewValue;
            // A repeated non-null style returns early; null reaches SetKeyControlFocus, which
            // replaces it with the default dotted style.
            if (scrollBar.m_lineStyle == lineStyle && lineStyle != null)
                return;
            scrollBar.SetKeyControlFocus(lineStyle);
            scrollBar.InvalidateChart(512, null);
        }

        /// <summary>
        /// Dependency object that is used to register SizeProperty and callbacks.
        /// </summary>
        public static readonly System.Windows.DependencyProperty SizeProperty =
            System.Windows.DependencyProperty.Register("Size", typeof(SizeDoubleXY), typeof(ScrollBarBase),
            new System.Windows.PropertyMetadata(null, OnSizeChanged));

        /// <summary>
        /// Called when the Size property has changed.
        /// </summary>
        internal static void OnSizeChanged(DependencyObject d,
            DependencyPropertyChangedEventArgs e)
        {
            ScrollBarBase scrollBar = (ScrollBarBase)d;
            SizeDoubleXY size = (SizeDoubleXY)e.NewValue;
            // Unlike the other reference properties there is no null test here, so null is passed
            // on only when the field is not already null; SetSize then rebuilds the default size.
            if (scrollBar.m_size == size)
                return;
            scrollBar.SetSize(size);
            scrollBar.InvalidateChart(512, null);
        }

        /// <summary>
        /// Dependency object that is used to register OffsetProperty and callbacks.
        /// </summary>
        public static readonly System.Windows.DependencyProperty OffsetProperty =
            System.Windows.DependencyProperty.Register("Offset", typeof(PointIntXY), typeof(ScrollBarBase),
            new System.Windows.PropertyMetadata(null, OnOffsetChanged));

        /// <summary>
        /// Called when the Offset property has changed.
        /// </summary>
        internal static void OnOffsetChanged(DependencyObject d,
            DependencyPropertyChangedEventArgs e)
        {
            ScrollBarBase scrollBar = (ScrollBarBase)d;
            PointIntXY offset = (PointIntXY)e.NewValue;
            // A repeated non-null offset returns early; null goes to SetOffset, which restores a
            // zero offset.
            if (scrollBar.m_offset == offset && offset != null)
                return;
            scrollBar.SetOffset(offset);
            scrollBar.InvalidateChart(512, null);
        }

        /// <summary>
        /// Dependency object that is used to register BorderProperty and callbacks.
        /// </summary>
        public static readonly System.Windows.DependencyProperty BorderProperty =
            System.Windows.DependencyProperty.Register("Border", typeof(Border), typeof(ScrollBarBase),
            new System.Windows.PropertyMetadata(null, OnBorderChanged));

        /// <summary>
        /// Called when the Border property has changed.
        /// </summary>
        internal static void OnBorderChanged(DependencyObject d,
            DependencyPropertyChangedEventArgs e)
        {
            ScrollBarBase scrollBar = (ScrollBarBase)d;
            Border border = (Border)e.NewValue;
            // A repeated non-null border returns early; null goes to SetBorder, which restores the
            // default two-pixel outer border.
            if (scrollBar.m_border == border && border != null)
                return;
            scrollBar.SetBorder(border);
            scrollBar.InvalidateChart(512, null);
        }

        /// <summary>
        /// Dependency object that is used to register ButtonOptionsProperty and callbacks.
        /// </summary>
        public static readonly System.Windows.DependencyProperty ButtonOptionsProperty =
            System.Windows.DependencyProperty.Register("ButtonOptions", typeof(ScrollButtonOptions), typeof(ScrollBarBase),
            new System.Windows.PropertyMetadata(null, OnButtonOptionsChanged));

        /// <summary>
        /// Called when the ButtonOptions property has changed.
        /// </summary>
        internal static void OnButtonOptionsChanged(DependencyObject d,
            DependencyPropertyChangedEventArgs e)
        {
            ScrollBarBase scrollBar = (ScrollBarBase)d;
            ScrollButtonOptions options = (ScrollButtonOptions)e.NewValue;
            // A repeated non-null options object returns early; null restores the default button
            // styling through SetButtonOptions.
            if (scrollBar.m_buttonOptions == options && options != null)
                return;
            scrollBar.SetButtonOptions(options);
            scrollBar.InvalidateChart(512, null);
        }

        /// <summary>
        /// Dependency object that is used to register ScrollThumbOptionsProperty and callbacks.
        /// </summary>
        public static readonly System.Windows.DependencyProperty ScrollThumbOptionsProperty =
            System.Windows.DependencyProperty.Register("ScrollThumbOptions", typeof(ScrollThumbOptions), typeof(ScrollBarBase),
            new System.Windows.PropertyMetadata(null, OnScrollThumbOptionsChanged));

        /// <summary>
        /// Called when the ScrollThumbOptions property has changed.
        /// </summary>
        internal static void OnScrollThumbOptionsChanged(DependencyObject d,
            DependencyPropertyChangedEventArgs e)
        {
            ScrollBarBase scrollBar = (ScrollBarBase)d;
            ScrollThumbOptions options = (ScrollThumbOptions)e.NewValue;
            // A repeated non-null options object returns early; null restores the default
            // rectangle thumb through SetScrollThumbOptions.
            if (scrollBar.m_scrollThumbOptions == options && options != null)
                return;
            scrollBar.SetScrollThumbOptions(options);
            scrollBar.InvalidateChart(512, null);
        }

        #endregion

        #region Public fields and properties

        /// <summary>
        /// Smallest thumb size in pixels used when deciding which side of the thumb a track click
        /// fell on.
        /// </summary>
        internal const int ScrollThumbMinLength = 10;

        /// <summary>
        /// Button styling; m_buttonShape's width or height is also the button length subtracted
        /// twice from the bar bounds to get the track length.
        /// </summary>
        internal ScrollButtonOptions m_buttonOptions;
        internal ScrollThumbOptions m_scrollThumbOptions;

        /// <summary>
        /// The fields below mirror the dependency properties and are what the input code reads;
        /// their initializers match the registered defaults.
        /// </summary>
        internal bool m_bEnabled = true;
        internal int m_iRepeatIntervalMs = 100;
        internal double m_dMinimum;
        internal double m_dMaximum = 100;
        internal double m_dValue;
        internal double m_dSmallChange = 1;
        internal double m_dLargeChange = 10;
        internal double m_dMouseWheelChange = 1;

        internal Fill m_backgroundFill;
        internal bool m_bKeyControlEnabled = true;
        internal LineStyle m_lineStyle;
        internal SizeDoubleXY m_size;
        internal PointIntXY m_offset;
        internal Border m_border;

        /// <summary>
        /// Set when the user clicks the bar (unless the owner is a LegendBoxBase) and required by
        /// HandleKey.
        /// </summary>
        [NonSerialized]
        internal bool m_bHasKeyFocus;
        [NonSerialized]
        internal ScrollBarButtonState m_buttonState;
        [NonSerialized]
        internal ChangedByUser m_changedByUser;
        /// <summary>
        /// Cached draw data that IsPositionOver hit-tests; ReleaseRenderResources disposes and
        /// nulls it when the interaction state changes.
        /// </summary>
        [NonSerialized]
        internal global::ElvaRo.RenderingEngine.DrawData m_upButtonGeometry;
        [NonSerialized]
        internal global::ElvaRo.RenderingEngine.DrawData m_downButtonGeometry;
        [NonSerialized]
        internal global::ElvaRo.RenderingEngine.DrawData m_upArrowGeometry;
        [NonSerialized]
        internal global::ElvaRo.RenderingEngine.DrawData m_downArrowGeometry;
        [NonSerialized]
        internal global::ElvaRo.RenderingEngine.DrawData m_thumbGeometry;
        [NonSerialized]
        internal global::ElvaRo.RenderingEngine.DrawData m_focusGeometry;
        /// <summary>
        /// Outer bounds of the bar in pixels, used for the track length, the thumb position and the
        /// scroll-area hit test.
        /// </summary>
        [NonSerialized]
        internal RectangleRD m_scrollBarBounds = RectangleRD.Empty;

        #endregion

        #region Timer

        /// <summary>
        /// Replays a held press on a button or the track; created once in InitializeDefaults and
        /// stopped on release or Dispose.
        /// </summary>
        [NonSerialized]
        private System.Windows.Threading.DispatcherTimer m_repeatTimer;

        #endregion

        #region Private fields

        /// <summary>
        /// Value and pointer position captured when the thumb is pressed; each drag move is
        /// measured from them, not from the previous move.
        /// </summary>
        [NonSerialized]
        private double m_dDragStartValue;
        [NonSerialized]
        private PointFloatXY m_dragStartPosition = new PointFloatXY();
        /// <summary>
        /// Pointer position of the press that started repeating; each timer tick replays a press
        /// there.
        /// </summary>
        [NonSerialized]
        private PointFloatXY m_repeatPosition = new PointFloatXY();

        /// <summary>
        /// Last arguments passed to Scroll, kept by RaiseScroll to skip identical repeats.
        /// </summary>
        [NonSerialized]
        private ScrollEventArgs m_lastScrollEventArgs;

        /// <summary>
        /// Sum of the differences Scroll handlers forced during the current drag, added to later
        /// drag results so the handler's offset persists; reset whenever no drag is in progress.
        /// </summary>
        [NonSerialized]
        private int m_iDragCorrection;

        #endregion

        #region Private delegates

        [NonSerialized]
        private ScrollEventHandler m_scrollHandler;
        [NonSerialized]
        private System.EventHandler m_valueChangedHandler;

        #endregion

        #region Constructors

        /// <summary>
        /// Constructs a new instance of ScrollBar class.
        /// </summary>
        public ScrollBarBase(LightningChart owner) : base(owner)
        {
            // Each constructor runs the same default setup, so every instance owns its own timer
            // and styling objects.
            InitializeDefaults();
        }

        internal ScrollBarBase(IChartNode owner) : base(owner)
        {
            InitializeDefaults();
        }

        /// <summary>
        /// Constructs a new instance of ScrollBar class.
        /// </summary>
        public ScrollBarBase()
        {
            InitializeDefaults();
        }

        /// <summary>
        /// Creates the timer and every owned styling object. Each CreateDefault method assigns its
        /// field before calling SetCurrentValue, so the change callbacks find the field equal to
        /// the new value and return without invalidating the chart during construction.
        /// </summary>
        private void InitializeDefaults()
        {
            CreateRepeatTimer();
            CreateDefaultBackgroundFill();
            CreateDefaultButtonOptions();
            CreateDefaultScrollThumbOptions();
            CreateDefaultBorder();
            CreateDefaultKeyControlFocus();
            CreateDefaultOffset();
            CreateDefaultSize();
        }

        /// <summary>
        /// Creates a new instance of this class.
        /// </summary>
        protected override System.Windows.Freezable CreateInstanceCore()
        {
            // Freezable cloning calls this to get a blank instance, which receives the default
            // setup through the parameterless constructor.
            return new ScrollBarBase();
        }

        #endregion

        #region Protected methods

        /// <summary>
        /// Disposes any existing size, creates a 4 by 4 size owned by this bar and publishes it
        /// through SetCurrentValue, which leaves a binding on Size in place.
        /// </summary>
        private void CreateDefaultSize()
        {
            if (m_size != null)
                m_size.Dispose();
            m_size = new SizeDoubleXY(this, 4, 4);
            SetCurrentValue(SizeProperty, m_size);
        }

        /// <summary>
        /// Disposes the old size only when a different object arrives, so setting the same instance
        /// again does not dispose it; null falls back to the default size.
        /// </summary>
        private void SetSize(SizeDoubleXY size)
        {
            if (m_size != null && m_size != size)
                m_size.Dispose();
            m_size = size;
            if (m_size != null)
                m_size.SetSubNodeOwners(this);
            else
                CreateDefaultSize();
        }

        /// <summary>
        /// Builds a color-only fill with both colors and a 90 degree gradient direction, first in
        /// the render fields and then mirrored into the fill's own properties so property reads and
        /// render fields agree.
        /// </summary>
        private void CreateDefaultBackgroundFill()
        {
            if (m_backgroundFill != null)
                m_backgroundFill.Dispose();
            m_backgroundFill = new Fill(this);
            m_backgroundFill.m_enumStyle = RectFillStyle.ColorOnly;
            // SetColorAndUpdateColorWPF sets both the render color and its UI copy in one call,
            // which is why both fields are passed by reference.
            ChartTools.SetColorAndUpdateColorWPF(ref m_backgroundFill.m_color, ElvaRo.Common.InternalExtensions.InternalExtensions.ToColorRD(DefaultColors.ScrollBar_BackgroundFill_ColorWPF), ref m_backgroundFill.m_colorUI);
            ChartTools.SetColorAndUpdateColorWPF(ref m_backgroundFill.m_colorGradient, ElvaRo.Common.InternalExtensions.InternalExtensions.ToColorRD(DefaultColors.ScrollBar_BackgroundFill_GradientColorWPF), ref m_backgroundFill.m_colorGradientUI);
            m_backgroundFill.m_dGradientDirection = 90;
            m_backgroundFill.SetCurrentValue(Fill.StyleProperty, m_backgroundFill.m_enumStyle);
            m_backgroundFill.SetCurrentValue(Fill.ColorProperty, ElvaRo.Common.InternalExtensions.InternalExtensions.ToPlatColor(m_backgroundFill.m_color));
            m_backgroundFill.SetCurrentValue(Fill.GradientColorProperty, ElvaRo.Common.InternalExtensions.InternalExtensions.ToPlatColor(m_backgroundFill.m_colorGradient));
            m_backgroundFill.SetCurrentValue(Fill.GradientDirectionProperty, m_backgroundFill.m_dGradientDirection);
            SetCurrentValue(BackgroundFillProperty, m_backgroundFill);
        }

        /// <summary>
        /// Builds the default outer border two pixels wide with its two colors, mirrored into the
        /// border's own properties, and publishes it on the bar.
        /// </summary>
        private void CreateDefaultBorder()
        {
            if (m_border != null)
                m_border.Dispose();
            m_border = new Border(this);
            ChartTools.SetColorAndUpdateColorWPF(ref m_border.m_color1, ElvaRo.Common.InternalExtensions.InternalExtensions.ToColorRD(DefaultColors.ScrollBar_Border_Color1WPF), ref m_border.m_color1UI);
            ChartTools.SetColorAndUpdateColorWPF(ref m_border.m_color2, ElvaRo.Common.InternalExtensions.InternalExtensions.ToColorRD(DefaultColors.ScrollBar_Border_Color2WPF), ref m_border.m_color2UI);
            m_border.m_dWidth = 2;
            m_border.m_style = BorderType.Outer;
            m_border.SetCurrentValue(Border.Color1Property, ElvaRo.Common.InternalExtensions.InternalExtensions.ToPlatColor(m_border.m_color1));
            m_border.SetCurrentValue(Border.Color2Property, ElvaRo.Common.InternalExtensions.InternalExtensions.ToPlatColor(m_border.m_color2));
            m_border.SetCurrentValue(Border.WidthProperty, m_border.m_dWidth);
            m_border.SetCurrentValue(Border.StyleProperty, m_border.m_style);
            SetCurrentValue(BorderProperty, m_border);
        }

        /// <summary>
        /// Builds the focus rectangle style: a one-pixel black dotted line without antialiasing,
        /// mirrored into the style's properties.
        /// </summary>
        private void CreateDefaultKeyControlFocus()
        {
            if (m_lineStyle != null)
                m_lineStyle.Dispose();
            m_lineStyle = new LineStyle(this);
            m_lineStyle.m_dWidth = 1;
            m_lineStyle.m_iPatternScale = 1;
            ChartTools.SetColorAndUpdateColorWPF(ref m_lineStyle.m_color, ColorRD.Black, ref m_lineStyle.m_colorUI);
            m_lineStyle.m_enumAntiAliasing = LineAntialias.None;
            m_lineStyle.m_lineState = global::ElvaRo.RenderingDefinitions.LineJointMitering.Rounded;
            m_lineStyle.m_enumPattern = LinePattern.Dot;
            m_lineStyle.SetCurrentValue(LineStyle.WidthProperty, m_lineStyle.m_dWidth);
            m_lineStyle.SetCurrentValue(LineStyle.PatternScaleProperty, m_lineStyle.m_iPatternScale);
            m_lineStyle.SetCurrentValue(LineStyle.ColorProperty, ElvaRo.Common.InternalExtensions.InternalExtensions.ToPlatColor(m_lineStyle.m_color));
            m_lineStyle.SetCurrentValue(LineStyle.AntiAliasingProperty, m_lineStyle.m_enumAntiAliasing);
            m_lineStyle.SetCurrentValue(LineStyle.PatternProperty, m_lineStyle.m_enumPattern);
            SetCurrentValue(KeyControlFocusProperty, m_lineStyle);
        }

        /// <summary>
        /// Default offset is zero in both directions, owned by this bar.
        /// </summary>
        private void CreateDefaultOffset()
        {
            if (m_offset != null)
                m_offset.Dispose();
            m_offset = new PointIntXY(this, 0, 0);
            SetCurrentValue(OffsetProperty, m_offset);
        }

        /// <summary>
        /// Unhooks the tick handler from any previous timer before replacing it, so an old timer
        /// cannot keep calling into this bar.
        /// </summary>
        private void CreateRepeatTimer()
        {
            if (m_repeatTimer != null)
                m_repeatTimer.Tick -= RepeatTimer_Tick;
            m_repeatTimer = new System.Windows.Threading.DispatcherTimer();
            // Initial delay of 300 ms; StartRepeatTimer restores it at every press, and each tick
            // switches to RepeatIntervalMs.
            m_repeatTimer.Interval = new TimeSpan(0, 0, 0, 0, 300);
            m_repeatTimer.Tick += RepeatTimer_Tick;
        }

        /// <summary>
        /// Disposes the old options only if they are a different object, adopts the new ones and
        /// re-parents them to this bar; null restores the defaults.
        /// </summary>
        private void SetButtonOptions(ScrollButtonOptions options)
        {
            if (m_buttonOptions != null && m_buttonOptions != options)
                m_buttonOptions.Dispose();
            m_buttonOptions = options;
            if (m_buttonOptions != null)
                m_buttonOptions.SetSubNodeOwners(this);
            else
                CreateDefaultButtonOptions();
        }

        /// <summary>
        /// Same replacement rules as SetButtonOptions, applied to the thumb options.
        /// </summary>
        private void SetScrollThumbOptions(ScrollThumbOptions options)
        {
            if (m_scrollThumbOptions != null && m_scrollThumbOptions != options)
                m_scrollThumbOptions.Dispose();
            m_scrollThumbOptions = options;
            if (m_scrollThumbOptions != null)
                m_scrollThumbOptions.SetSubNodeOwners(this);
            else
                CreateDefaultScrollThumbOptions();
        }

        /// <summary>
        /// Sets the colors of the button shape and of its symbol, and a zero symbol border width,
        /// in the render fields and in their properties, then publishes the options on the bar.
        /// </summary>
        private void CreateDefaultButtonOptions()
        {
            if (m_buttonOptions != null)
                m_buttonOptions.Dispose();
            m_buttonOptions = new ScrollButtonOptions(this);
            ChartTools.SetColorAndUpdateColorWPF(ref m_buttonOptions.m_buttonShape.m_colorBorderRD, ElvaRo.Common.InternalExtensions.InternalExtensions.ToColorRD(DefaultColors.ScrollBar_ButtonOptions_BorderColorWPF), ref m_buttonOptions.m_buttonShape.m_colorBorderUI);
            ChartTools.SetColorAndUpdateColorWPF(ref m_buttonOptions.m_buttonShape.m_color1RD, ElvaRo.Common.InternalExtensions.InternalExtensions.ToColorRD(DefaultColors.ScrollBar_ButtonOptions_Color1WPF), ref m_buttonOptions.m_buttonShape.m_color1UI);
            ChartTools.SetColorAndUpdateColorWPF(ref m_buttonOptions.m_buttonShape.m_color2RD, ElvaRo.Common.InternalExtensions.InternalExtensions.ToColorRD(DefaultColors.ScrollBar_ButtonOptions_Color2WPF), ref m_buttonOptions.m_buttonShape.m_color2UI);
            ChartTools.SetColorAndUpdateColorWPF(ref m_buttonOptions.m_symbol.m_color1RD, ElvaRo.Common.InternalExtensions.InternalExtensions.ToColorRD(DefaultColors.ScrollBar_ButtonOptions_Icon_Color1WPF), ref m_buttonOptions.m_symbol.m_color1UI);
            ChartTools.SetColorAndUpdateColorWPF(ref m_buttonOptions.m_symbol.m_color2RD, ElvaRo.Common.InternalExtensions.InternalExtensions.ToColorRD(DefaultColors.ScrollBar_ButtonOptions_Icon_Color2WPF), ref m_buttonOptions.m_symbol.m_color2UI);
            ChartTools.SetColorAndUpdateColorWPF(ref m_buttonOptions.m_symbol.m_colorBorderRD, ElvaRo.Common.InternalExtensions.InternalExtensions.ToColorRD(DefaultColors.ScrollBar_ButtonOptions_Icon_BorderColorWPF), ref m_buttonOptions.m_symbol.m_colorBorderUI);
            m_buttonOptions.m_symbol.m_dBorderWidth = 0;
            m_buttonOptions.m_buttonShape.SetCurrentValue(PointShapeStyleBase<Shape>.BorderColorProperty, ElvaRo.Common.InternalExtensions.InternalExtensions.ToPlatColor(m_buttonOptions.m_buttonShape.m_colorBorderRD));
            m_buttonOptions.m_buttonShape.SetCurrentValue(PointShapeStyleBase<Shape>.Color1Property, ElvaRo.Common.InternalExtensions.InternalExtensions.ToPlatColor(m_buttonOptions.m_buttonShape.m_color1RD));
            m_buttonOptions.m_buttonShape.SetCurrentValue(PointShapeStyleBase<Shape>.Color2Property, ElvaRo.Common.InternalExtensions.InternalExtensions.ToPlatColor(m_buttonOptions.m_buttonShape.m_color2RD));
            m_buttonOptions.m_symbol.SetCurrentValue(PointShapeStyleBase<Shape>.Color1Property, ElvaRo.Common.InternalExtensions.InternalExtensions.ToPlatColor(m_buttonOptions.m_symbol.m_color1RD));
            m_buttonOptions.m_symbol.SetCurrentValue(PointShapeStyleBase<Shape>.Color2Property, ElvaRo.Common.InternalExtensions.InternalExtensions.ToPlatColor(m_buttonOptions.m_symbol.m_color2RD));
            m_buttonOptions.m_symbol.SetCurrentValue(PointShapeStyleBase<Shape>.BorderColorProperty, ElvaRo.Common.InternalExtensions.InternalExtensions.ToPlatColor(m_buttonOptions.m_symbol.m_colorBorderRD));
            m_buttonOptions.m_symbol.SetCurrentValue(PointShapeStyleBase<Shape>.BorderWidthProperty, m_buttonOptions.m_symbol.m_dBorderWidth);
            SetCurrentValue(ButtonOptionsProperty, m_buttonOptions);
        }

        /// <summary>
        /// The default thumb is a rectangle with its own border and two fill colors, mirrored into
        /// the shape's properties.
        /// </summary>
        private void CreateDefaultScrollThumbOptions()
        {
            if (m_scrollThumbOptions != null)
                m_scrollThumbOptions.Dispose();
            m_scrollThumbOptions = new ScrollThumbOptions(this);
            m_scrollThumbOptions.m_style = ScrollButtonStyle.Rectangle;
            ChartTools.SetColorAndUpdateColorWPF(ref m_scrollThumbOptions.m_buttonShape.m_colorBorderRD, ElvaRo.Common.InternalExtensions.InternalExtensions.ToColorRD(DefaultColors.ScrollBar_ScrollThumbOptions_BorderColorWPF), ref m_scrollThumbOptions.m_buttonShape.m_colorBorderUI);
            ChartTools.SetColorAndUpdateColorWPF(ref m_scrollThumbOptions.m_buttonShape.m_color1RD, ElvaRo.Common.InternalExtensions.InternalExtensions.ToColorRD(DefaultColors.ScrollBar_ScrollThumbOptions_Color1WPF), ref m_scrollThumbOptions.m_buttonShape.m_color1UI);
            ChartTools.SetColorAndUpdateColorWPF(ref m_scrollThumbOptions.m_buttonShape.m_color2RD, ElvaRo.Common.InternalExtensions.InternalExtensions.ToColorRD(DefaultColors.ScrollBar_ScrollThumbOptions_Color2WPF), ref m_scrollThumbOptions.m_buttonShape.m_color2UI);
            m_scrollThumbOptions.SetCurrentValue(ScrollThumbOptions.StyleProperty, m_scrollThumbOptions.m_style);
            m_scrollThumbOptions.m_buttonShape.SetCurrentValue(PointShapeStyleBase<Shape>.BorderColorProperty, ElvaRo.Common.InternalExtensions.InternalExtensions.ToPlatColor(m_scrollThumbOptions.m_buttonShape.m_colorBorderRD));
            m_scrollThumbOptions.m_buttonShape.SetCurrentValue(PointShapeStyleBase<Shape>.Color1Property, ElvaRo.Common.InternalExtensions.InternalExtensions.ToPlatColor(m_scrollThumbOptions.m_buttonShape.m_color1RD));
            m_scrollThumbOptions.m_buttonShape.SetCurrentValue(PointShapeStyleBase<Shape>.Color2Property, ElvaRo.Common.InternalExtensions.InternalExtensions.ToPlatColor(m_scrollThumbOptions.m_buttonShape.m_color2RD));
            SetCurrentValue(ScrollThumbOptionsProperty, m_scrollThumbOptions);
        }

        /// <summary>
        /// Unlike the other setters, an identical fill returns at once, and a different one always
        /// disposes the old fill before adopting the new.
        /// </summary>
        private void SetBackgroundFill(Fill fill)
        {
            if (m_backgroundFill == fill)
                return;
            if (m_backgroundFill != null)
                m_backgroundFill.Dispose();
            m_backgroundFill = fill;
            if (m_backgroundFill != null)
                m_backgroundFill.SetSubNodeOwners(this);
            else
                CreateDefaultBackgroundFill();
        }

        /// <summary>
        /// Disposes the old style only when replaced by another object; null restores the default
        /// dotted style.
        /// </summary>
        private void SetKeyControlFocus(LineStyle lineStyle)
        {
            if (m_lineStyle != null && m_lineStyle != lineStyle)
                m_lineStyle.Dispose();
            m_lineStyle = lineStyle;
            if (m_lineStyle != null)
                m_lineStyle.SetSubNodeOwners(this);
            else
                CreateDefaultKeyControlFocus();
        }

        /// <summary>
        /// Disposes the old offset only when replaced by another object; null restores a zero
        /// offset.
        /// </summary>
        private void SetOffset(PointIntXY offset)
        {
            if (m_offset != null && m_offset != offset)
                m_offset.Dispose();
            m_offset = offset;
            if (m_offset != null)
                m_offset.SetSubNodeOwners(this);
            else
                CreateDefaultOffset();
        }

        /// <summary>
        /// Disposes the old border only when replaced by another object; null restores the default
        /// outer border.
        /// </summary>
        private void SetBorder(Border border)
        {
            if (m_border != null && m_border != border)
                m_border.Dispose();
            m_border = border;
            if (m_border != null)
                m_border.SetSubNodeOwners(this);
            else
                CreateDefaultBorder();
        }

        #endregion

        #region Public methods

        /// <summary>
        /// Releases resources allocated by an instance of this class.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // Owned objects are disposed only on the disposing path; the references below are
            // nulled on both paths.
            if (disposing)
            {
                if (m_backgroundFill != null)
                    m_backgroundFill.Dispose();
                if (m_scrollThumbOptions != null)
                    m_scrollThumbOptions.Dispose();
                if (m_buttonOptions != null)
                    m_buttonOptions.Dispose();
                // Stopping the timer and unhooking Tick keeps a pending tick from calling into a
                // disposed bar.
                if (m_repeatTimer != null)
                {
                    m_repeatTimer.Stop();
                    m_repeatTimer.Tick -= RepeatTimer_Tick;
                }
                if (m_border != null)
                    m_border.Dispose();
                if (m_lineStyle != null)
                    m_lineStyle.Dispose();
                if (m_offset != null)
                    m_offset.Dispose();
                if (m_dragStartPosition != null)
                    m_dragStartPosition.Dispose();
                if (m_repeatPosition != null)
                    m_repeatPosition.Dispose();
                if (m_size != null)
                    m_size.Dispose();
                ReleaseRenderResources();
            }

            // Nulling every reference makes the null checks in this class treat the objects as
            // absent.
            m_upButtonGeometry = null;
            m_downButtonGeometry = null;
            m_upArrowGeometry = null;
            m_downArrowGeometry = null;
            m_thumbGeometry = null;
            m_focusGeometry = null;
            m_border = null;
            m_scrollThumbOptions = null;
            m_buttonOptions = null;
            m_lineStyle = null;
            m_offset = null;
            m_backgroundFill = null;
            m_repeatTimer = null;
            m_dragStartPosition = null;
            m_repeatPosition = null;
            m_size = null;
            // The base class is disposed last, after this class has released what it owns.
            base.Dispose(disposing);
        }

        /// <summary>
        /// Drops all cached geometry so hit tests and drawing start from fresh draw data;
        /// DisposeAndNull disposes each entry and clears the field.
        /// </summary>
        internal void ReleaseRenderResources()
        {
            global::ElvaRo.RenderingEngine.DrawData.DisposeAndNull(ref m_upButtonGeometry);
            global::ElvaRo.RenderingEngine.DrawData.DisposeAndNull(ref m_downButtonGeometry);
            global::ElvaRo.RenderingEngine.DrawData.DisposeAndNull(ref m_upArrowGeometry);
            global::ElvaRo.RenderingEngine.DrawData.DisposeAndNull(ref m_downArrowGeometry);
            global::ElvaRo.RenderingEngine.DrawData.DisposeAndNull(ref m_thumbGeometry);
            global::ElvaRo.RenderingEngine.DrawData.DisposeAndNull(ref m_focusGeometry);
            if (m_backgroundFill != null)
                m_backgroundFill.Dispose();
        }

        #endregion

        #region Internal methods

        /// <summary>
        /// Handles one pointer event and returns true while a user change is in progress or a press
        /// was just released. It branches first on the part under the pointer to start a step, a
        /// page or a thumb drag, then on the button held to update the drag marker or context-menu
        /// states.
        /// </summary>
        internal override bool InteractiveDeviceStateChanged(UserInteractiveDeviceEventArgs args,
            UserInteractiveDeviceEventType eventType, global::ElvaRo.Common.InternalEnums.PositionOverStatus mode, bool process, bool exclusive, bool forward)
        {
            // Ignored while interaction is off or the bar is hidden or disabled.
            if (!m_bUserInteraction || !m_bVisible || !m_bEnabled)
                return false;
            // The orientation picks which pointer coordinate and bound dimension the track math
            // uses; any other subclass throws on the first event.
            bool isVertical;
            if (this is VerticalScrollBar)
                isVertical = true;
            else if (this is HorizontalScrollBar)
                isVertical = false;
            else
                throw new Exception("Scrollbar implements neither vertical or horizontal scrollbar interface!");

            // Base call can't bail out immediately because this is where all controls 
            // determine state changes generically.
            bool changed = base.InteractiveDeviceStateChanged(args, eventType, global::ElvaRo.Common.InternalEnums.PositionOverStatus.Unknown, true, false, forward);
            // Tertiary and extra buttons count only when neither the primary nor the secondary
            // button is down.
            bool primaryPressed = args.IsButtonPressed(UserInteractiveDeviceButton.Primary);
            bool secondaryPressed = args.IsButtonPressed(UserInteractiveDeviceButton.Secondary);
            bool otherPressed = !primaryPressed && !secondaryPressed &&
                (args.IsButtonPressed(UserInteractiveDeviceButton.Tertiary) ||
                    args.IsButtonPressed(UserInteractiveDeviceButton.Other1) ||
                    args.IsButtonPressed(UserInteractiveDeviceButton.Other2));

            // Kept so that moving onto a different part of the bar is reported as a change at the
            // end, even when nothing else happened.
            ScrollBarButtonState previousState = m_buttonState;
            // A wheel marker would block the button branches below, so any non-wheel event clears
            // it.
            if (m_changedByUser == ChangedByUser.wheelScrolled && eventType != UserInteractiveDeviceEventType.WheelScrolled)
                m_changedByUser = ChangedByUser.none;

            // Runs only with no action in progress or during this button's own repeat, so a held
            // down-button press or a drag that slides over it is ignored.
            if (m_buttonState == ScrollBarButtonState.upButton)
            {
                if (m_changedByUser == ChangedByUser.none || m_changedByUser == ChangedByUser.buttonUpClicked)
                {
                    if (m_interactionState == UserInteractiveObject.InteractionState.Selecting)
                    {
                        // The marker makes later timer ticks re-enter this same branch and stops
                        // other branches from starting.
                        m_changedByUser = ChangedByUser.buttonUpClicked; // clicked
                        // Clicking the bar gives it key focus unless the owner is a LegendBoxBase
                        // or key control is off.
                        m_bHasKeyFocus = !(m_owner is LegendBoxBase) && m_bKeyControlEnabled;
                        // Steps down by SmallChange and clamps into Minimum..Maximum: Value 5 with
                        // step 1 gives 4, and Value 0 gives -1 clamped to 0. A result above the
                        // current value, which a negative step gives, goes to Minimum.
                        double newValue = m_dValue - m_dSmallChange;
                        if (newValue < m_dMinimum)
                            newValue = m_dMinimum;
                        if (newValue > m_dMaximum)
                            newValue = m_dMaximum;
                        if (newValue > m_dValue)
                            newValue = m_dMinimum;
                        // Without a valid chart no Scroll event is raised and the computed value
                        // is applied directly.
                        if (ElvaRo.Common.InternalExtensions.InternalExtensions.IsValidRef(m_chart, false))
                        {
                            ScrollEventArgs scrollArgs = new ScrollEventArgs();
                            scrollArgs.NewValue = newValue;
                            scrollArgs.OldValue = m_dValue;
                            scrollArgs.Type = ScrollBarScrollType.SmallDecrement;
                            RaiseScroll(scrollArgs);
                            // For non-legend owners, a Scroll handler that changed Value makes
                            // m_dValue differ from OldValue, and that handler value wins over the
                            // computed one.
                            if (!(m_owner is LegendBoxBase) && m_dValue != scrollArgs.OldValue)
                            {
                                newValue = m_dValue;
                            }
                        }
                        SetValueInternal(newValue);
                        // The press position is stored so every timer tick replays the press at
                        // the same point.
                        m_repeatPosition.X = m_iMouseX;
                        m_repeatPosition.Y = m_iMouseY;
                        StartRepeatTimer();
                    }
                    else if (m_interactionState == UserInteractiveObject.InteractionState.Release)
                        StopRepeatTimer();
                }
            }
            else if (m_buttonState == ScrollBarButtonState.downButton)
            {
                // Mirror of the up-button branch; it runs only with no action or during its own
                // repeat.
                if (m_changedByUser == ChangedByUser.none || m_changedByUser == ChangedByUser.buttonDownClicked)
                {
                    if (m_interactionState == UserInteractiveObject.InteractionState.Selecting)
                    {
                        m_changedByUser = ChangedByUser.buttonDownClicked; // clicked
                        m_bHasKeyFocus = !(m_owner is LegendBoxBase) && m_bKeyControlEnabled;
                        // Steps up by SmallChange but no further than Maximum - LargeChange + 1:
                        // with Maximum 100 and LargeChange 10 the limit is 91, so 90 becomes 91
                        // and 91 stays 91.
                        double newValue = m_dValue + m_dSmallChange;
                        if (newValue < m_dMinimum)
                            newValue = m_dMinimum;
                        if (newValue > m_dMaximum - m_dLargeChange + 1)
                            newValue = m_dMaximum - m_dLargeChange + 1;
                        // A result below the current value, which a negative step gives, goes to
                        // the upper limit instead.
                        if (newValue < m_dValue)
                            newValue = m_dMaximum - m_dLargeChange + 1;
                        if (ElvaRo.Common.InternalExtensions.InternalExtensions.IsValidRef(m_chart, false))
                        {
                            ScrollEventArgs scrollArgs = new ScrollEventArgs();
                            scrollArgs.NewValue = newValue;
                            scrollArgs.OldValue = m_dValue;
                            scrollArgs.Type = ScrollBarScrollType.SmallIncrement;
                            RaiseScroll(scrollArgs);
                            if (!(m_owner is LegendBoxBase) && m_dValue != scrollArgs.OldValue)
                            {
                                newValue = m_dValue;
                            }
                        }
                        SetValueInternal(newValue);
                        m_repeatPosition.X = m_iMouseX;
                        m_repeatPosition.Y = m_iMouseY;
                        StartRepeatTimer();
                    }
                    else if (m_interactionState == UserInteractiveObject.InteractionState.Release)
                        StopRepeatTimer();
                }
            }
            else if (m_buttonState == ScrollBarButtonState.scrollBox)
            {
                // A thumb press only starts a drag when no other action is running.
                if (m_changedByUser == ChangedByUser.none)
                {
                    if (m_interactionState == UserInteractiveObject.InteractionState.Selecting)
                    {
                        m_bHasKeyFocus = !(m_owner is LegendBoxBase) && m_bKeyControlEnabled;
                        // Switching to Drag here lets the primary-button block near the end of
                        // this method mark scrollBoxDragged in the same call.
                        m_interactionState = UserInteractiveObject.InteractionState.Drag;
                        m_dragStartPosition.X = m_iMouseX;
                        m_dragStartPosition.Y = m_iMouseY;
                        // The start value and pointer position anchor every later move, so each
                        // move result comes from the total distance dragged.
                        m_dDragStartValue = m_dValue;
                        changed = true;
                    }
                    else if (m_interactionState == UserInteractiveObject.InteractionState.Release)
                        StopRepeatTimer();
                }
            }
            else
                if (m_buttonState == ScrollBarButtonState.none && eventType != UserInteractiveDeviceEventType.Moved &&
                eventType != UserInteractiveDeviceEventType.WheelScrolled &&
                eventType != UserInteractiveDeviceEventType.ButtonDown && m_interactionState == UserInteractiveObject.InteractionState.Drag)
            {
                // Reached when the pointer is off the bar during a drag and the event is neither a
                // move, a wheel step nor a press, for example a release outside: the drag ends,
                // the previous state is recorded and repeating stops without changing the value.
                m_enumPrevState = m_interactionState;
                m_interactionState = UserInteractiveObject.InteractionState.Idle;
                m_changedByUser = ChangedByUser.none;
                StopRepeatTimer();
            }

            if (m_changedByUser == ChangedByUser.scrollBoxDragged)
            {
                if (eventType == UserInteractiveDeviceEventType.Moved)
                {
                    // Track length is the bar length minus both buttons: a bar 220 pixels high
                    // with 10-pixel buttons gives 200. The thumb length is the same share of the
                    // track as LargeChange is of the range: 200 × 10 / 100 = 20.
                    int delta, trackLength;
                    if (isVertical)
                    {
                        delta = m_iMouseY - (int)m_dragStartPosition.Y;
                        trackLength = (int)(m_scrollBarBounds.Height - m_buttonOptions.m_buttonShape.m_dHeight * 2);
                    }
                    else
                    {
                        delta = m_iMouseX - (int)m_dragStartPosition.X;
                        trackLength = (int)(m_scrollBarBounds.Width - m_buttonOptions.m_buttonShape.m_dWidth * 2);
                    }
                    int thumbLength = (int)((ulong)trackLength * m_dLargeChange / (m_dMaximum - m_dMinimum));
                    if (thumbLength < 1)
                        thumbLength = 1;
                    double newValue;
                    if (delta < 0)
                    {
                        // When the thumb fills the whole track there is nothing to drag, so the
                        // value goes to Minimum.
                        if (trackLength - thumbLength == 0)
                            newValue = m_dMinimum;
                        else
                            newValue = m_dDragStartValue - -delta * (m_dMaximum - m_dMinimum) / trackLength - -m_iDragCorrection;
                        if (newValue > m_dMaximum)
                            newValue = m_dMinimum;
                    }
                    else
                    {
                        // Dragging forward from 30 by 50 pixels gives 30 + 50 × 100 / 200 = 55.
                        if (trackLength - thumbLength == 0)
                            newValue = m_dMinimum;
                        else
                            newValue = m_dDragStartValue + delta * (m_dMaximum - m_dMinimum) / trackLength + m_iDragCorrection;
                        // Dragging forward never lands below the start value plus the correction;
                        // such a result goes to Maximum, and the clamp below brings it down to the
                        // upper limit.
                        if (newValue < m_dDragStartValue + m_iDragCorrection)
                            newValue = m_dMaximum;
                    }
                    // Drag results are kept in Minimum..Maximum - LargeChange + 1, 0..91 in the
                    // example, so the thumb's far end cannot pass Maximum.
                    if (newValue < m_dMinimum)
                        newValue = m_dMinimum;
                    if (newValue > m_dMaximum - m_dLargeChange + 1)
                        newValue = m_dMaximum - m_dLargeChange + 1;
                    if (ElvaRo.Common.InternalExtensions.InternalExtensions.IsValidRef(m_chart, false))
                    {
                        ScrollEventArgs scrollArgs = new ScrollEventArgs();
                        scrollArgs.NewValue = newValue;
                        scrollArgs.OldValue = m_dValue;
                        scrollArgs.Type = ScrollBarScrollType.ScrollDrag;
                        RaiseScroll(scrollArgs);
                        if (!(m_owner is LegendBoxBase) && m_dValue != scrollArgs.OldValue)
                        {
                            // The handler's adjustment is remembered for the rest of the drag: if
                            // it forced 40 instead of 55, the correction becomes -15, and a later
                            // move of 60 pixels gives 30 + 30 - 15 = 45.
                            m_iDragCorrection += (int)(m_dValue - newValue);
                            newValue = m_dValue;
                        }
                    }
                    SetValueInternal(newValue);
                    changed = true;
                }
                else if (eventType == UserInteractiveDeviceEventType.ButtonUp)
                {
                    m_changedByUser = ChangedByUser.none;
                    m_interactionState = UserInteractiveObject.InteractionState.Release;
                }
            }
            else
            {
                // No drag is running in this branch, so the handler correction of a finished drag
                // is dropped.
                m_iDragCorrection = 0;
                // Skipped while an up or down button action is active, so a held button never
                // turns into a page step.
                if (m_buttonState == ScrollBarButtonState.scrollArea &&
                    m_changedByUser != ChangedByUser.buttonUpClicked && m_changedByUser != ChangedByUser.buttonDownClicked)
                {
                    if (m_interactionState == UserInteractiveObject.InteractionState.Selecting)
                    {
                        m_bHasKeyFocus = !(m_owner is LegendBoxBase) && m_bKeyControlEnabled;
                        m_changedByUser = ChangedByUser.scrollAreaClicked; // clicked
                        // Recomputes the drawn thumb: a thumb shorter than ScrollThumbMinLength is
                        // treated as that size, and its offset along the track is (Value -
                        // Minimum) × track / range, kept so the thumb ends inside the track.
                        int trackLength;
                        if (isVertical)
                            trackLength = (int)(m_scrollBarBounds.Height - m_buttonOptions.m_buttonShape.m_dHeight * 2);
                        else
                            trackLength = (int)(m_scrollBarBounds.Width - m_buttonOptions.m_buttonShape.m_dWidth * 2);
                        int thumbLength = (int)((ulong)trackLength * m_dLargeChange / (m_dMaximum - m_dMinimum));
                        if (thumbLength < 1)
                            thumbLength = 1;
                        int thumbSize = thumbLength;
                        if (thumbSize < ScrollThumbMinLength)
                            thumbSize = ScrollThumbMinLength;
                        int thumbOffset = (int)((m_dValue - m_dMinimum) * (ulong)trackLength / (m_dMaximum - m_dMinimum));
                        if (thumbOffset > trackLength - thumbSize)
                            thumbOffset = trackLength - thumbSize;
                        int thumbStart;
                        int mousePosition;
                        if (isVertical)
                        {
                            thumbStart = (int)(m_scrollBarBounds.Y + m_buttonOptions.m_buttonShape.m_dHeight + thumbOffset);
                            mousePosition = m_iMouseY;
                        }
                        else
                        {
                            thumbStart = (int)(m_scrollBarBounds.X + m_buttonOptions.m_buttonShape.m_dWidth + thumbOffset);
                            mousePosition = m_iMouseX;
                        }
                        double newValue;
                        // The click side is judged against the thumb's midpoint: with Value 30 on
                        // a 200-pixel track over 0..100 and 10-pixel buttons at Y 0, the thumb
                        // starts at 70 and its midpoint is 80, so a click at 50 pages down and a
                        // click at 150 pages up.
                        if (mousePosition < thumbStart + thumbSize / 2)
                        {
                            // Pages down by LargeChange, clamped into Minimum..Maximum: 30 becomes
                            // 20. A result above the current value, from a negative LargeChange,
                            // goes to Minimum.
                            newValue = m_dValue - m_dLargeChange;
                            if (newValue < m_dMinimum)
                                newValue = m_dMinimum;
                            if (newValue > m_dMaximum)
                                newValue = m_dMaximum;
                            if (newValue > m_dValue)
                                newValue = m_dMinimum;
                            if (ElvaRo.Common.InternalExtensions.InternalExtensions.IsValidRef(m_chart, false))
                            {
                                ScrollEventArgs scrollArgs = new ScrollEventArgs();
                                scrollArgs.NewValue = newValue;
                                scrollArgs.OldValue = m_dValue;
                                scrollArgs.Type = ScrollBarScrollType.LargeDecrement;
                                RaiseScroll(scrollArgs);
                                if (!(m_owner is LegendBoxBase) && m_dValue != scrollArgs.OldValue)
                                    newValue = m_dValue;
                            }
                        }
                        else
                        {
                            // Pages up by LargeChange, then caps at Maximum - LargeChange + 1: 30
                            // becomes 40, and 85 becomes 95 capped to 91.
                            newValue = m_dValue + m_dLargeChange;
                            if (newValue < m_dMinimum)
                                newValue = m_dMinimum;
                            if (newValue > m_dMaximum)
                                newValue = m_dMaximum;
                            if (newValue < m_dValue)
                                newValue = m_dMaximum;
                            if (newValue > m_dMaximum - m_dLargeChange + 1)
                                newValue = m_dMaximum - m_dLargeChange + 1;
                            if (ElvaRo.Common.InternalExtensions.InternalExtensions.IsValidRef(m_chart, false))
                            {
                                ScrollEventArgs scrollArgs = new ScrollEventArgs();
                                scrollArgs.NewValue = newValue;
                                scrollArgs.OldValue = m_dValue;
                                scrollArgs.Type = ScrollBarScrollType.LargeIncrement;
                                RaiseScroll(scrollArgs);
                                if (!(m_owner is LegendBoxBase) && m_dValue != scrollArgs.OldValue)
                                    newValue = m_dValue;
                            }
                        }
                        // The value is committed and repeating starts even when the page step left
                        // it unchanged, so holding at an end keeps ticking without moving.
                        SetValueInternal(newValue);
                        changed = true;
                        m_repeatPosition.X = m_iMouseX;
                        m_repeatPosition.Y = m_iMouseY;
                        StartRepeatTimer();
                    }
                    else if (eventType == UserInteractiveDeviceEventType.WheelScrolled)
                    {
                        // A wheel step over the track; HandleWheel re-runs IsPositionOver, which
                        // rewrites m_buttonState.
                        HandleWheel(args);
                        changed = true;
                    }
                    else if (m_interactionState == UserInteractiveObject.InteractionState.Release)
                        StopRepeatTimer();
                }
                else if (eventType == UserInteractiveDeviceEventType.WheelScrolled)
                {
                    // Wheel events elsewhere are also passed to HandleWheel, which does nothing
                    // unless the position is over the bar.
                    HandleWheel(args);
                    changed = true;
                }
                else if (eventType == UserInteractiveDeviceEventType.ButtonDown && primaryPressed &&
                    m_buttonState != ScrollBarButtonState.upButton &&
                    m_buttonState != ScrollBarButtonState.downButton &&
                    m_buttonState != ScrollBarButtonState.scrollBox)
                {
                    // A primary press that is not on a button or the thumb removes key focus from
                    // the bar.
                    m_bHasKeyFocus = false;
                    changed = true;
                }
            }

            // Reports a just-finished press so the caller sees it even though the action marker is
            // cleared.
            bool released = false;
            // While the primary button is held over the bar, Release ends the action, and a Drag
            // with no marker yet, as set by the thumb press above, becomes scrollBoxDragged.
            if (m_buttonState != ScrollBarButtonState.none && primaryPressed)
            {
                if (m_interactionState == UserInteractiveObject.InteractionState.Release)
                {
                    m_changedByUser = ChangedByUser.none;
                    released = true;
                    StopRepeatTimer();
                }
                else if (m_interactionState == UserInteractiveObject.InteractionState.Drag && m_changedByUser == ChangedByUser.none)
                {
                    m_changedByUser = ChangedByUser.scrollBoxDragged; // dragged
                }
            }
            else if (m_buttonState != ScrollBarButtonState.none && (otherPressed || secondaryPressed))
            {
                // Secondary presses map to context-menu states and other buttons to the matching
                // other-button states, following press, click, double-click and release.
                if (eventType == UserInteractiveDeviceEventType.ButtonDown)
                {
                    m_interactionState = otherPressed ? UserInteractiveObject.InteractionState.OtherUserInteractiveDeviceButtonSelecting :
                        UserInteractiveObject.InteractionState.ContextMenuSelecting;
                    changed = true;
                }
                else if (eventType == UserInteractiveDeviceEventType.ButtonClicked)
                {
                    m_interactionState = otherPressed ? UserInteractiveObject.InteractionState.OtherUserInteractiveDeviceButtonSelected :
                        UserInteractiveObject.InteractionState.ContextMenuSelected;
                    changed = true;
                }
                else if (eventType == UserInteractiveDeviceEventType.ButtonDoubleClicked)
                {
                    m_interactionState = otherPressed ? UserInteractiveObject.InteractionState.OtherUserInteractiveDeviceButtonOpen :
                        UserInteractiveObject.InteractionState.ContextMenuOpen;
                    changed = true;
                }
                else if (eventType == UserInteractiveDeviceEventType.ButtonUp)
                {
                    m_interactionState = otherPressed ? UserInteractiveObject.InteractionState.OtherUserInteractiveDeviceButtonRelease :
                        UserInteractiveObject.InteractionState.ContextMenuRelease;
                    changed = true;
                }
            }
            else
            {
                // Any change of interaction state since the previous state counts as a visible
                // change.
                if (m_interactionState != m_enumPrevState)
                {
                    changed = true;
                }
                // A release reached without a held button still stops repeating and clears the
                // marker.
                if (m_interactionState == UserInteractiveObject.InteractionState.Release)
                {
                    StopRepeatTimer();
                    m_changedByUser = ChangedByUser.none;
                }
            }
            // Moving to another part of the bar also counts; every change drops the cached
            // geometry.
            changed |= !(previousState == m_buttonState);
            if (changed)
                ReleaseRenderResources();
            // True keeps the caller treating the bar as busy with the pointer.
            return m_changedByUser != ChangedByUser.none || released;
        }

        /// <summary>
        /// Raises Scroll only when new value, old value or type differ from the last raised
        /// arguments, so repeating at an end does not flood handlers: holding the up button at
        /// Minimum 0 raises 0 to 0 once, and later ticks raise nothing.
        /// </summary>
        private void RaiseScroll(ScrollEventArgs args)
        {
            if (m_lastScrollEventArgs == null ||
                (m_lastScrollEventArgs != null && (m_lastScrollEventArgs.NewValue != args.NewValue || m_lastScrollEventArgs.OldValue != args.OldValue || m_lastScrollEventArgs.Type != args.Type)))
            {
                // The stored arguments are a separate copy, so later changes to the caller's
                // object do not affect the comparison.
                if (m_lastScrollEventArgs == null)
                    m_lastScrollEventArgs = new ScrollEventArgs();
                m_lastScrollEventArgs.NewValue = args.NewValue;
                m_lastScrollEventArgs.OldValue = args.OldValue;
                m_lastScrollEventArgs.Type = args.Type;
                // The handler and arguments are handed to the chart's RaiseEvent; a handler may
                // set Value, which the callers detect afterwards.
                m_chart.RaiseEvent(m_scrollHandler, new object[] { this, args });
            }
        }

        /// <summary>
        /// Steps the value by WheelChange, down for a negative delta, as long as the pointer is
        /// over the bar and the interaction is not idle.
        /// </summary>
        private void HandleWheel(UserInteractiveDeviceEventArgs args)
        {
            if (m_chart == null)
                return;
            PointInt position = new PointInt(
                (int)args.Position.X, (int)args.Position.Y);
            // IsPositionOver also rewrites m_buttonState for the wheel position.
            if (!IsPositionOver(position.X, position.Y, false) ||
                m_interactionState == UserInteractiveObject.InteractionState.Idle)
                return;
            // The wheel step counts as a Drag with the wheel marker, which the next non-wheel
            // event clears.
            m_interactionState = UserInteractiveObject.InteractionState.Drag;
            m_changedByUser = ChangedByUser.wheelScrolled; // user interactive device wheel scrolled
            double newValue;
            // Only the decrement has the wrap guard: a result above Maximum goes to Minimum; both
            // results are then clamped into Minimum..Maximum, without the LargeChange limit used
            // by the buttons.
            if (args.Delta < 0)
            {
                newValue = m_dValue - m_dMouseWheelChange;
                if (newValue > m_dMaximum)
                    newValue = m_dMinimum;
            }
            else
                newValue = m_dValue + m_dMouseWheelChange;
            if (newValue < m_dMinimum)
                newValue = m_dMinimum;
            if (newValue > m_dMaximum)
                newValue = m_dMaximum;
            ScrollEventArgs scrollArgs = new ScrollEventArgs();
            scrollArgs.NewValue = newValue;
            scrollArgs.OldValue = m_dValue;
            if (args.Delta < 0)
            {
                scrollArgs.Type = ScrollBarScrollType.WheelDecrement;
                RaiseScroll(scrollArgs);
            }
            else
            {
                scrollArgs.Type = ScrollBarScrollType.WheelIncrement;
                RaiseScroll(scrollArgs);
            }
            // Here a handler-set Value wins for any owner, including a legend box.
            if (m_dValue != scrollArgs.OldValue)
            {
                newValue = m_dValue;
            }
            SetValueInternal(newValue);
        }

        /// <summary>
        /// Hit-tests the pointer in the order up button, down button, thumb, then the whole bar
        /// rectangle, so a point on the thumb is scrollBox rather than scrollArea. The result is
        /// left in m_buttonState.
        /// </summary>
        public override bool IsPositionOver(int x, int y, bool useDIP = false)
        {
            // Reset first so a miss, or a missing chart or renderer, leaves none.
            m_buttonState = ScrollBarButtonState.none;
            if (m_chart == null || m_chart.m_rd == null)
            {
                return false;
            }

            // Device-independent coordinates are converted to pixels to match the cached draw
            // data.
            if (useDIP)
                UserInteractiveObject.ConvertDIPsToPixels(ref x, ref y);

            if (m_chart.m_rd.IsMouseOverDrawData(m_upButtonGeometry, x, y))
            {
                m_buttonState = ScrollBarButtonState.upButton;
                return true;
            }
            else if (m_chart.m_rd.IsMouseOverDrawData(m_downButtonGeometry, x, y))
            {
                m_buttonState = ScrollBarButtonState.downButton;
                return true;
            }
            else if (m_chart.m_rd.IsMouseOverDrawData(m_thumbGeometry, x, y))
            {
                m_buttonState = ScrollBarButtonState.scrollBox;
                return true;
            }
            else if (m_scrollBarBounds.X <= x && x <= m_scrollBarBounds.Right &&
                m_scrollBarBounds.Y <= y && y <= m_scrollBarBounds.Bottom)
            {
                // The bounds test includes all four edges and counts everything inside that is not
                // a button or the thumb as track.
                m_buttonState = ScrollBarButtonState.scrollArea;
                return true;
            }
            else
                return false;
        }

        /// <summary>
        /// Each new press waits 300 ms before the first repeat, even after a shorter interval was
        /// set by a previous tick.
        /// </summary>
        private void StartRepeatTimer()
        {
            m_repeatTimer.Interval = new TimeSpan(0, 0, 0, 0, 300);
            m_repeatTimer.Start();
        }

        private void StopRepeatTimer()
        {
            m_repeatTimer.Stop();
        }

        /// <summary>
        /// Builds a synthetic primary ButtonDown at the stored press position and feeds it through
        /// the normal input path, so a held button or track click repeats its step.
        /// </summary>
        private void RepeatTimer_Tick(object sender, EventArgs e)
        {
            UserInteractiveDeviceEventArgs args = new UserInteractiveDeviceEventArgs(
                UserInteractiveDeviceButton.Primary, UserInteractiveDeviceButtonState.Pressed,
                new CoordXY((double)m_repeatPosition.X, (double)m_repeatPosition.Y), 0, UserInteractiveDeviceEventType.ButtonDown);
            // Repeats a step only while the same action marker is set, since the up, down and
            // track branches run only for their own marker or none.
            InteractiveDeviceStateChanged(args, UserInteractiveDeviceEventType.ButtonDown, global::ElvaRo.Common.InternalEnums.PositionOverStatus.Unknown, true, false, false);
            // Reports a change to the parent while an action is still running, using the same flag
            // as the other changes.
            if (m_changedByUser != ChangedByUser.none)
                ChildPropertyChanged(this, this, 512, "");
            // After the first 300 ms delay, ticks follow at RepeatIntervalMs.
            m_repeatTimer.Interval = new TimeSpan(0, 0, 0, 0, m_iRepeatIntervalMs);
        }

        #endregion

        #region Protected methods

        /// <summary>
        /// Moves the value from keys, only while key control is on, the bar is visible and enabled,
        /// and it holds key focus from a click. Any modifier key makes the method ignore the key.
        /// </summary>
        internal void HandleKey(ElvaRo.Common.InternalEnums.CommonKey key, ElvaRo.Common.InternalEnums.KeyEventType keyState, ElvaRo.Common.InternalEnums.ModKeys modifiers)
        {
            if (!m_bKeyControlEnabled || !m_bVisible || !m_bEnabled || !m_bHasKeyFocus)
                return;
            bool handled = false;
            if (modifiers == ElvaRo.Common.InternalEnums.ModKeys.None)
            {
                // PageUp pages down by LargeChange with the same clamps as the track click: from
                // 30 with step 10 the value becomes 20.
                if (key == ElvaRo.Common.InternalEnums.CommonKey.PageUp)
                {
                    double newValue = m_dValue - m_dLargeChange;
                    if (newValue < m_dMinimum)
                        newValue = m_dMinimum;
                    if (newValue > m_dMaximum)
                        newValue = m_dMaximum;
                    if (newValue > m_dValue)
                        newValue = m_dMinimum;
                    if (ElvaRo.Common.InternalExtensions.InternalExtensions.IsValidRef(m_chart, false))
                    {
                        ScrollEventArgs scrollArgs = new ScrollEventArgs();
                        scrollArgs.NewValue = newValue;
                        scrollArgs.OldValue = m_dValue;
                        scrollArgs.Type = ScrollBarScrollType.LargeDecrement;
                        RaiseScroll(scrollArgs);
                        // For keys a handler-set Value wins regardless of owner.
                        if (m_dValue != scrollArgs.OldValue)
                            newValue = m_dValue;
                    }
                    SetValueInternal(newValue);
                    handled = true;
                }
                else if (key == ElvaRo.Common.InternalEnums.CommonKey.PageDown)
                {
                    // PageDown pages up and caps at Maximum - LargeChange + 1, 91 for 0..100 with
                    // step 10.
                    double newValue = m_dValue + m_dLargeChange;
                    if (newValue < m_dMinimum)
                        newValue = m_dMinimum;
                    if (newValue > m_dMaximum)
                        newValue = m_dMaximum;
                    if (newValue < m_dValue)
                        newValue = m_dMaximum;
                    if (newValue > m_dMaximum - m_dLargeChange + 1)
                        newValue = m_dMaximum - m_dLargeChange + 1;
                    if (ElvaRo.Common.InternalExtensions.InternalExtensions.IsValidRef(m_chart, false))
                    {
                        ScrollEventArgs scrollArgs = new ScrollEventArgs();
                        scrollArgs.NewValue = newValue;
                        scrollArgs.OldValue = m_dValue;
                        scrollArgs.Type = ScrollBarScrollType.LargeIncrement;
                        RaiseScroll(scrollArgs);
                        if (m_dValue != scrollArgs.OldValue)
                            newValue = m_dValue;
                    }
                    SetValueInternal(newValue);
                    handled = true;
                }
                else if (key == ElvaRo.Common.InternalEnums.CommonKey.Left || key == ElvaRo.Common.InternalEnums.CommonKey.Up)
                {
                    // Left and Up step down by SmallChange, and are also capped at Maximum -
                    // LargeChange + 1, so a value of 95 set through the property drops to 91 in
                    // one press.
                    double newValue = m_dValue - m_dSmallChange;
                    if (newValue < m_dMinimum)
                        newValue = m_dMinimum;
                    if (newValue > m_dMaximum)
                        newValue = m_dMaximum;
                    if (newValue > m_dValue)
                        newValue = m_dMinimum;
                    if (newValue > m_dMaximum - m_dLargeChange + 1)
                        newValue = m_dMaximum - m_dLargeChange + 1;
                    if (ElvaRo.Common.InternalExtensions.InternalExtensions.IsValidRef(m_chart, false))
                    {
                        ScrollEventArgs scrollArgs = new ScrollEventArgs();
                        scrollArgs.NewValue = newValue;
                        scrollArgs.OldValue = m_dValue;
                        scrollArgs.Type = ScrollBarScrollType.SmallDecrement;
                        RaiseScroll(scrollArgs);
                        if (m_dValue != scrollArgs.OldValue)
                            newValue = m_dValue;
                    }
                    SetValueInternal(newValue);
                    handled = true;
                }
                else if (key == ElvaRo.Common.InternalEnums.CommonKey.Right || key == ElvaRo.Common.InternalEnums.CommonKey.Down)
                {
                    // Right and Down step up by SmallChange with the same upper cap: from 90 one
                    // press gives 91, and further presses stay at 91.
                    double newValue = m_dValue + m_dSmallChange;
                    if (newValue < m_dMinimum)
                        newValue = m_dMinimum;
                    if (newValue > m_dMaximum)
                        newValue = m_dMaximum;
                    if (newValue < m_dValue)
                        newValue = m_dMaximum;
                    if (newValue > m_dMaximum - m_dLargeChange + 1)
                        newValue = m_dMaximum - m_dLargeChange + 1;
                    if (ElvaRo.Common.InternalExtensions.InternalExtensions.IsValidRef(m_chart, false))
                    {
                        ScrollEventArgs scrollArgs = new ScrollEventArgs();
                        scrollArgs.NewValue = newValue;
                        scrollArgs.OldValue = m_dValue;
                        scrollArgs.Type = ScrollBarScrollType.SmallIncrement;
                        RaiseScroll(scrollArgs);
                        if (m_dValue != scrollArgs.OldValue)
                            newValue = m_dValue;
                    }
                    SetValueInternal(newValue);
                    handled = true;
                }
            }
            // Only a handled key notifies the parent, using the same flag as other changes.
            if (handled)
                ChildPropertyChanged(this, this, 512, "");
        }

        /// <summary>
        /// Commits a computed value: it is clamped into Minimum..Maximum, which is wider than the
        /// LargeChange limit the callers apply, and written to the field first.
        /// </summary>
        private void SetValueInternal(double value)
        {
            if (value < m_dMinimum)
                value = m_dMinimum;
            if (value > m_dMaximum)
                value = m_dMaximum;
            m_dValue = value;
            // SetCurrentValue keeps any binding on Value while updating it and runs the coerce and
            // change callbacks, and OnValueChanged raises ValueChanged and redraws when the value
            // actually changed.
            SetCurrentValue(ValueProperty, m_dValue);
            if (m_owner is LegendBoxBase)
            {
                if (m_dValue != value)
                    ElvaRo.Common.InternalExtensions.InternalExtensions.IsValidRef(m_chart, false);
            }
            else if (m_dValue != value && ElvaRo.Common.InternalExtensions.InternalExtensions.IsValidRef(m_chart, false))
                m_chart.RaiseEvent(m_valueChangedHandler, new object[] { this, null });
        }

        #endregion

        #region Internal methods

        /// <summary>
        /// Re-parents each owned styling object to this bar after the base update, and returns true
        /// if any owner link changed.
        /// </summary>
        internal override bool SetSubNodeOwners(IChartNodeInt parent)
        {
            bool changed = base.SetSubNodeOwners(parent);
            if (m_backgroundFill != null)
                changed |= m_backgroundFill.SetSubNodeOwners(this);
            if (m_border != null)
                changed |= m_border.SetSubNodeOwners(this);
            if (m_lineStyle != null)
                changed |= m_lineStyle.SetSubNodeOwners(this);
            if (m_offset != null)
                changed |= m_offset.SetSubNodeOwners(this);
            if (m_scrollThumbOptions != null)
                changed |= m_scrollThumbOptions.SetSubNodeOwners(this);
            if (m_buttonOptions != null)
                changed |= m_buttonOptions.SetSubNodeOwners(this);
            return changed;
        }

        /// <summary>
        /// Changes from the border, button options, thumb options, focus style or offset get the
        /// redraw flag added before being forwarded with this bar as sender.
        /// </summary>
        internal override void ChildPropertyChanged(object sender, object source, uint flags, string propertyName)
        {
            if (sender == m_border ||
                sender == m_buttonOptions ||
                sender == m_scrollThumbOptions ||
                sender == m_lineStyle ||
                sender == m_offset)
                flags |= 512;
            base.ChildPropertyChanged(this, source, flags, propertyName);
        }

        #endregion

        #region ValueChanged event
        /// <summary>
        /// Occurs when the Value property has been changed.
        /// </summary>
        [System.ComponentModel.Description("Occurs when the Value property has been changed.")]
        public event System.EventHandler ValueChanged
        {
            // Same lock-free retry pattern as the Scroll event, applied to ValueChanged.
            add
            {
                System.EventHandler previous;
                System.EventHandler current = m_valueChangedHandler;
                do
                {
                    previous = current;
                    current = System.Threading.Interlocked.CompareExchange(ref m_valueChangedHandler, Delegate.Combine(previous, value) as EventHandler, previous);
                } while (current != (object)previous);
            }
            // Removal uses the same retry loop with Delegate.Remove.
            remove
            {
                System.EventHandler previous;
                System.EventHandler current = m_valueChangedHandler;
                do
                {
                    previous = current;
                    current = System.Threading.Interlocked.CompareExchange(ref m_valueChangedHandler, Delegate.Remove(previous, value) as EventHandler, previous);
                } while (current != (object)previous);
            }
        }
        #endregion
    }
}
