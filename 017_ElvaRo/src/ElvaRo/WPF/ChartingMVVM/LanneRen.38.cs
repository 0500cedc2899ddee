/*
 * Hosts a chart as a WPF content control and turns property changes, layout passes, loading,
 * keyboard focus and touch gestures into updates of shared fields such as m_rd, mtuub, mtuxj,
 * mtuua and the two timers mtusc and mtusd. Property callbacks drop changes that leave the
 * reference the same, pass the new value to mtvbz, mtvby or mtvjg, and ask for a refresh through
 * mtvhi. Resizing either re-renders at once through mttkt and mtvgw, or restarts a deferred timer
 * whose tick goes to mtvgv. OnRender and the Loaded handler set the render state in mtuub from
 * what m_rd reports and then call mtvcq or mtvei. Manipulation handlers reset gesture fields on
 * start, read touch points through mtviv, and on completion either cancel or forward to the base
 * class depending on mtvae.
 */
using System;
using System.ComponentModel;
using System.Collections.Generic;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Threading;
using System.Windows.Interop;

using ElvaRo.RenderingDefinitions;
using System.Windows.Input;

using System.Xml.Serialization;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.ExceptionServices;
using System.Diagnostics;
using System.Windows.Media.Effects;
using System.Windows.Media.Animation;
using System.Windows.Documents;
using System.Linq;

namespace ElvaRo.WPF.ChartingMVVM
{
    /// <summary>
    /// Chart control.
    /// </summary>
    public sealed partial class LanneRen: ContentControl, IWeakEventListener, IChartNode, IChartNodeInt, IDisposable
    {
        #region Dependency property callbacks

        /// <summary>
        /// Change callback for the effect animator timer. It returns early if the old and new
        /// values are the same reference, or if the chart already holds this timer. Otherwise it
        /// stores the timer in m_effectControllerTimer and, only when the new value is null, calls
        /// mtvbi.
        /// </summary>
        internal static void mtvxo(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (e.NewValue == e.OldValue)
            {
                return;
            }

            LanneRen chart = (LanneRen)d;
            DispatcherTimer timer = (DispatcherTimer)e.NewValue;

            // The stored field can already equal the new value even when the property's old value
            // differed, so this second check stops the assignment from being repeated.
            if (chart.m_effectControllerTimer == timer)
            {
                return;
            }

            chart.m_effectControllerTimer = timer;

            // A new non-null timer is only stored here; a null value is the one case that goes on
            // to mtvbi.
            if (chart.m_effectControllerTimer == null)
            {
                chart.mtvbi();
            }
        }

        /// <summary>
        /// Change callback for the render options. It applies the options through mtvbz and then
        /// refreshes through mtvhi with update flags 0 and an empty string.
        /// </summary>
        internal static void mtvxp(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (e.NewValue == e.OldValue)
            {
                return;
            }

            LanneRen chart = (LanneRen)d;
            ElvaRo.WPF.ChartingMVVM.Views.RenderOptionsCommon options = (ElvaRo.WPF.ChartingMVVM.Views.RenderOptionsCommon)e.NewValue;

            // The casts to object force a reference comparison, so no equality operator defined on
            // the options type is used. A null value always goes through, which lets mtvbz receive
            // the cleared state.
            if ((object)chart.m_renderOptions == (object)options && options != null)
            {
                return;
            }

            chart.mtvbz(options);
            chart.mtvhi(chart, chart, 0, "");
        }

        /// <summary>
        /// Change callback for the chart options. It follows the same pattern as the render options
        /// callback but applies the value through mtvby before refreshing.
        /// </summary>
        internal static void mtvxq(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (e.NewValue == e.OldValue)
            {
                return;
            }

            LanneRen chart = (LanneRen)d;
            ChartOptions options = (ChartOptions)e.NewValue;

            if ((object)chart.m_chartOptions == (object)options && options != null)
            {
                return;
            }

            chart.mtvby(options);
            chart.mtvhi(chart, chart, 0, "");
        }

        /// <summary>
        /// Change callback for the output stream. The as cast turns a value that is not a Stream
        /// into null, and mtvjg receives null as well as real streams.
        /// </summary>
        internal static void mtvxr(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (e.NewValue == e.OldValue)
            {
                return;
            }

            LanneRen chart = (LanneRen)d;
            Stream stream = e.NewValue as Stream;

            if (chart.m_streamOutput == stream && stream != null)
            {
                return;
            }

            chart.mtvjg(stream);
        }

        #endregion

        #region Properties

        /// <summary>
        /// Color theme of the chart.
        /// </summary>
        [Category("Chart")]
        [Description("Gets or sets the color theme of this chart. This is a dependency property.")]
        public ColorTheme ColorTheme
        {
            get { return (ColorTheme)GetValue(ColorThemeProperty); }
            set { SetValue(ColorThemeProperty, value); }
        }

        /// <summary>
        /// Custom message options.
        /// </summary>
        [Category("Chart")]
        [Description("Gets or sets custom message options. This is a dependency property.")]
        public CustomMessageOptions CustomMessageOptions
        {
            get { return (CustomMessageOptions)GetValue(CustomMessageOptionsProperty); }
            set { SetValue(CustomMessageOptionsProperty, value); }
        }

        /// <summary>
        /// Name of the chart.
        /// </summary>
        [Category("Chart")]
        [Description("Gets or sets name of the chart. This is a dependency property.")]
        public string ChartName
        {
            get { return (string)GetValue(ChartNameProperty); }
            set { SetValue(ChartNameProperty, value); }
        }

        /// <summary>
        /// Background brush.
        /// </summary>
        [Category("Chart")]
        [Description("Background brush")]
        public new System.Windows.Media.Brush Background
        {
            get { return (System.Windows.Media.Brush)GetValue(BackgroundProperty); }
            set { SetValue(BackgroundProperty, value); }
        }

        /// <summary>
        /// Horizontal scroll bars.
        /// </summary>
        [Category("Chart")]
        [Description("Scroll bars")]
        public HorizontalScrollBarCollection HorizontalScrollBars
        {
            get { return GetValue(HorizontalScrollBarsProperty) as HorizontalScrollBarCollection; }
            set { SetValue(HorizontalScrollBarsProperty, value); }
        }

        /// <summary>
        /// Vertical scroll bars.
        /// </summary>
        [Category("Chart")]
        [Description("Scroll bars")]
        public VerticalScrollBarCollection VerticalScrollBars
        {
            get { return GetValue(VerticalScrollBarsProperty) as VerticalScrollBarCollection; }
            set { SetValue(VerticalScrollBarsProperty, value); }
        }

        /// <summary>
        /// Chart manager.
        /// </summary>
        [Category("Chart")]
        [Description("Manages charts cooperation and memory freeing")]
        public ElvaRo.WPF.ChartingMVVM.ChartManager.ChartManager ChartManager
        {
            get { return (ElvaRo.WPF.ChartingMVVM.ChartManager.ChartManager)GetValue(ChartManagerProperty); }
            set { SetValue(ChartManagerProperty, value); }
        }

        /// <summary>
        /// Background fill.
        /// </summary>
        [Category("Chart")]
        [Description("Background fill")]
        public Fill ChartBackground
        {
            get { return (Fill)GetValue(ChartBackgroundProperty); }
            set { SetValue(ChartBackgroundProperty, value); }
        }

        /// <summary>
        /// Title of the chart.
        /// </summary>
        [Category("Chart")]
        [Description("Title of the chart")]
        public ElvaRo.WPF.ChartingMVVM.Titles.ChartTitle Title
        {
            get { return (ElvaRo.WPF.ChartingMVVM.Titles.ChartTitle)GetValue(TitleProperty); }
            set { SetValue(TitleProperty, value); }
        }

        /// <summary>
        /// 3D chart view.
        /// </summary>
        [Category("Chart")]
        [Description("3D chart view")]
        public ElvaRo.WPF.ChartingMVVM.Views.View3D.View3D View3D
        {
            get { return (ElvaRo.WPF.ChartingMVVM.Views.View3D.View3D)GetValue(View3DProperty); }
            set { SetValue(View3DProperty, value); }
        }

        /// <summary>
        /// XY graph view.
        /// </summary>
        [Category("Chart")]
        [Description("XY graph view")]
        public ElvaRo.WPF.ChartingMVVM.Views.ViewXY.ViewXY ViewXY
        {
            get { return (ElvaRo.WPF.ChartingMVVM.Views.ViewXY.ViewXY)GetValue(ViewXYProperty); }
            set { SetValue(ViewXYProperty, value); }
        }

        /// <summary>
        /// Polar chart view.
        /// </summary>
        [Category("Chart")]
        [Description("Polar chart view")]
        public ElvaRo.WPF.ChartingMVVM.Views.ViewPolar.ViewPolar ViewPolar
        {
            get { return GetValue(ViewPolarProperty) as ElvaRo.WPF.ChartingMVVM.Views.ViewPolar.ViewPolar; }
            set { SetValue(ViewPolarProperty, value); }
        }

        /// <summary>
        /// Smith chart view.
        /// </summary>
        [Category("Chart")]
        [Description("Smith chart view")]
        public ElvaRo.WPF.ChartingMVVM.Views.ViewSmith.ViewSmith ViewSmith
        {
            get { return GetValue(ViewSmithProperty) as ElvaRo.WPF.ChartingMVVM.Views.ViewSmith.ViewSmith; }
            set { SetValue(ViewSmithProperty, value); }
        }

        /// <summary>
        /// 3D pie chart view.
        /// </summary>
        [Category("Chart")]
        [Description("3D pie chart view")]
        public ElvaRo.WPF.ChartingMVVM.Views.ViewPie3D.ViewPie3D ViewPie3D
        {
            get { return (ElvaRo.WPF.ChartingMVVM.Views.ViewPie3D.ViewPie3D)GetValue(ViewPie3DProperty); }
            set { SetValue(ViewPie3DProperty, value); }
        }

        /// <summary>
        /// The active view selection.
        /// </summary>
        [Category("Chart")]
        [Description("The active view selection")]
        public ActiveView ActiveView
        {
            get { return (ActiveView)GetValue(ActiveViewProperty); }
            set { SetValue(ActiveViewProperty, value); }
        }

        /// <summary>
        /// Effect animation controller.
        /// </summary>
        [Category("Chart")]
        [Description("Effect animation controller")]
        public DispatcherTimer EffectAnimator
        {
            get { return (DispatcherTimer)GetValue(EffectAnimatorProperty); }
            set { SetValue(EffectAnimatorProperty, value); }
        }

        /// <summary>
        /// Render options of the chart.
        /// </summary>
        [Category("Chart")]
        public ElvaRo.WPF.ChartingMVVM.Views.RenderOptionsCommon ChartRenderOptions
        {
            get { return (ElvaRo.WPF.ChartingMVVM.Views.RenderOptionsCommon)GetValue(ChartRenderOptionsProperty); }
            set { SetValue(ChartRenderOptionsProperty, value); }
        }

        /// <summary>
        /// Chart options.
        /// </summary>
        [Category("Chart")]
        public ChartOptions Options
        {
            get { return (ChartOptions)GetValue(OptionsProperty); }
            set { SetValue(OptionsProperty, value); }
        }

        /// <summary>
        /// Stream to write the rendered frame bitmaps to.
        /// </summary>
        [Category("Chart")]
        [Description("Stream to write the rendered frame bitmaps to.")]
        public Stream OutputStream
        {
            get { return (Stream)GetValue(OutputStreamProperty); }
            set { SetValue(OutputStreamProperty, value); }
        }

        #endregion

        /// <summary>
        /// Refresh entry point that takes a set of update flags. Charts that are disposing or
        /// already disposed are skipped. The counter mtuvg is raised under the mtutv lock before
        /// mtvhi runs and lowered after it, so other code that reads the counter under the same
        /// lock can tell that a refresh started here is still running.
        /// </summary>
        internal void mtvhe(uint updateFlags)
        {
            if (this.m_bDisposing || this.m_bDisposed)
            {
                return;
            }

            // The increment and the decrement are two separate locked sections, so the lock is not
            // held while mtvhi runs.
            lock (mtutv)
            {
                this.mtuvg++;
            }

            this.mtvhi(this, this, updateFlags, null);

            lock (mtutv)
            {
                this.mtuvg--;
            }

            // mtvjd runs only after the counter has been lowered again.
            this.mtvjd();
        }

        #region Event handling

        /// <summary>
        /// Event raised when image MouseDown
        /// </summary>
        public event MouseButtonEventHandler MouseDown
        {
            add { AddHandler(MouseDownEvent, value); }
            remove { RemoveHandler(MouseDownEvent, value); }
        }
        /// <summary>
        /// Event raised when image MouseUp
        /// </summary>
        public event MouseButtonEventHandler MouseUp
        {
            add { AddHandler(MouseUpEvent, value); }
            remove { RemoveHandler(MouseUpEvent, value); }
        }

        /// <summary>
        /// Handles routed events to the mouse down event of the visual chart component
        /// </summary>
        /// <param name="e"></param>
        private void mtvxs(MouseButtonEventArgs e)
        {
            MouseButtonEventArgs newEventArgs = new MouseButtonEventArgs(e.MouseDevice,
                e.Timestamp, e.ChangedButton, e.StylusDevice);
            // WPF's RaiseEvent requires RoutedEvent to be set on the args; without this assignment
            // the raise would throw.
            newEventArgs.RoutedEvent = MouseDownEvent;
            RaiseEvent(newEventArgs);
        }

        /// <summary>
        /// Handles routed events to the mouse up event of the visual chart component
        /// </summary>
        /// <param name="e"></param>
        private void mtvxt(MouseButtonEventArgs e)
        {
            MouseButtonEventArgs newEventArgs = new MouseButtonEventArgs(e.MouseDevice,
                e.Timestamp, e.ChangedButton, e.StylusDevice);
            newEventArgs.RoutedEvent = MouseUpEvent;
            RaiseEvent(newEventArgs);
        }

        #endregion

        /// <summary>
        /// When mtuqd is set, layout is given a fixed size of mturc wide by mturb high, whatever
        /// space is offered; otherwise the content control measures as usual.
        /// </summary>
        protected override Size MeasureOverride(Size availableSize)
        {
            if (mtuqd)
            {
                return new System.Windows.Size(mturc, mturb);
            }

            return base.MeasureOverride(availableSize);
        }

        protected override Size ArrangeOverride(Size availableSize)
        {
            return base.ArrangeOverride(availableSize);
        }

        /// <summary>
        /// mtvgu receives every new size first, even while the chart is disposing; the rest of the
        /// method is skipped in that state.
        /// </summary>
        protected override void OnRenderSizeChanged(SizeChangedInfo sizeInfo)
        {
            this.mtvgu(sizeInfo.NewSize.Width, sizeInfo.NewSize.Height);

            if (this.m_bDisposing)
            {
                return;
            }

            // When the render options ask for updates on resize, the chart re-renders right away.
            // mttkt(false) runs, then mtvgw is called with the new size, and its result b decides
            // whether the visual is invalidated.
            if (this.m_renderOptions != null && this.m_renderOptions.m_bUpdateOnResize)
            {
                this.mttkt(false);
                bool b = this.mtvgw(sizeInfo.NewSize.Width, sizeInfo.NewSize.Height, true);

                // In state mtvzm the timer mtusc is started if it is not running. In states mtvzj
                // and mtvzk the visual is invalidated only when mtvgw returned false.
                if (this.mtuub == wjugk.mtvzm)
                {
                    if (!this.mtusc.IsEnabled)
                    {
                        this.mtusc.Start();
                    }
                }
                else if (this.mtuub == wjugk.mtvzj || this.mtuub == wjugk.mtvzk)
                {
                    if (!b)
                    {
                        this.InvalidateVisual();
                    }
                }
            }
            else
            {
                // Deferred path. Under the lock, a pending mtusb flag is cleared and mttkl is
                // called once. mtutu is set to mtvzg unless it already holds mtvzf.
                lock (mtutv)
                {
                    if (this.mtusb)
                    {
                        this.mtusb = false;
                        this.mttkl();
                    }

                    if (this.mtutu != wjugj.mtvzf)
                    {
                        this.mtutu = wjugj.mtvzg;
                    }
                }

                // Stores the new bounds as a rectangle at the origin, with the width and height
                // narrowed to float.
                this.mtusr = new RectangleRD(default(PointFloat),
                    new SizeFloat((float)sizeInfo.NewSize.Width, (float)sizeInfo.NewSize.Height));

                // The deferred timer is created on first use, and mtvgv is attached only once, so
                // later resizes do not add handlers.
                if (this.mtusd == null)
                {
                    this.mtusd = new DispatcherTimer();
                    this.mtusd.Tick += new EventHandler(this.mtvgv);
                }

                // Stopping before starting restarts the interval, so a burst of resizes pushes the
                // first tick to one interval after the last resize. For example, with 1000 ms and
                // resizes at 0, 400 and 800 ms, the tick comes at about 1800 ms.
                this.mtusd.Stop();

                if (this.m_renderOptions != null)
                {
                    // The TimeSpan arguments are days, hours, minutes, seconds and milliseconds,
                    // so the configured value is read as milliseconds. The fallback below is 1000
                    // ms when there are no render options.
                    this.mtusd.Interval = new TimeSpan(0, 0, 0, 0, this.m_renderOptions.m_iUpdateOnResizeTimeInterval);
                }
                else
                {
                    this.mtusd.Interval = new TimeSpan(0, 0, 0, 0, 1000);
                }

                this.mtusd.Start();
            }

            // The base class is notified only after the chart has done its own resize handling.
            base.OnRenderSizeChanged(sizeInfo);
        }

        /// <summary>
        /// Each render pass first syncs the size through mtvgx and then calls mtvfw. The rest
        /// depends on m_rd.
        /// </summary>
        protected override void OnRender(System.Windows.Media.DrawingContext drawingContext)
        {
            base.OnRender(drawingContext);

            this.mtvgx(this.ActualWidth, this.ActualHeight, true);

            this.mtvfw();

            // When m_rd is missing or muduv reports false, mtusc is stopped if the state is mtvzm.
            // The state becomes mtvzi, mtuxj is cleared, mtuua is set, and mtvcq runs before the
            // method returns.
            if (this.m_rd == null || !this.m_rd.muduv())
            {
                if (this.mtuub == wjugk.mtvzm)
                {
                    this.mtusc.Stop();
                }

                this.mtuub = wjugk.mtvzi;
                this.mtuxj = false;
                this.mtuua = true;
                mtvcq();
                return;
            }

            // When mudzc reports true, the state moves to mtvzj and mtvcq runs, after mtusc is
            // stopped if it was in mtvzm. Otherwise mtvei runs, but only once the control has been
            // loaded.
            if (this.m_rd.mudzc())
            {
                if (this.mtuub == wjugk.mtvzm)
                {
                    this.mtusc.Stop();
                }

                this.mtuub = wjugk.mtvzj;
                this.mtvcq();
            }
            else if (this.m_bControlLoaded)
            {
                mtvei();
            }

            // mtuxj is cleared on every path that reaches the end of a render pass.
            this.mtuxj = false;
            return;
        }

        /// <summary>
        /// *internal* Handle sizechanged event of imagearea
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void mtvxu(object sender, RoutedEventArgs e)
        {
            mtvfw();
            mtvjd();
        }

        /// <summary>
        /// After the base handling, a disposed chart ignores the parent change; otherwise mtvei
        /// runs for the new parent.
        /// </summary>
        protected override void OnVisualParentChanged(DependencyObject oldParent)
        {
            base.OnVisualParentChanged(oldParent);

            if (this.m_bDisposed)
            {
                return;
            }

            mtvei();
        }

        /// <summary>
        /// Loaded handler. The attribute lets the catch block below receive corrupted-state
        /// exceptions on .NET Framework, which would otherwise bypass it.
        /// </summary>
        [HandleProcessCorruptedStateExceptions]
        private void mtvxv(object e, RoutedEventArgs r)
        {
            // The loaded flag is set before the size check, so OnRender can call mtvei later even
            // when this handler returns early.
            this.m_bControlLoaded = true;

            // A zero or negative size skips setup and only calls mtvjd.
            if (this.ActualWidth <= 0.0f ||
                this.ActualHeight <= 0.0f)
            {
                mtvjd();
                return;
            }

            mtvyh();

            // Setup runs when m_rd is missing or the state is mtvzm. A running mtusc is stopped
            // first.
            if (this.m_rd == null || this.mtuub == wjugk.mtvzm)
            {
                try
                {
                    if (this.mtuub == wjugk.mtvzm)
                    {
                        this.mtusc.Stop();
                    }

                    // After mtvyh the size is checked again, and the handler returns without
                    // updating the state if it is zero.
                    if (this.ActualWidth <= 0.0f ||
                        this.ActualHeight <= 0.0f)
                    {
                        return;
                    }

                    this.mtuua = true;
                }
                catch (Exception ex)
                {
                    // When m_rd exists, the list from muefl is checked. Any entry in it makes the
                    // loop set the flag to false, and the exception is rethrown wrapped, with ex
                    // as its inner exception. An empty list reports a recoverable memory
                    // allocation error and calls mtvgr(true).
                    if (this.m_rd != null)
                    {
                        List<Exception> list1 = this.m_rd.muefl();

                        bool bOutOfMemoryOnly = true;

                        foreach (Exception exCheck in list1)
                        {
                            bOutOfMemoryOnly = false;
                            break;
                        }

                        if (!bOutOfMemoryOnly)
                        {
                            throw new WorkAroundWarpException(jjkxj.mudtt(97109), ex);
                        }

                        mtucv(MessageSeverity.RecoverableError,
                            MessageType.MemoryAllocationError, this.m_rd, jjkxj.mudtt(97215), ex.StackTrace, false, ex);

                        this.mtvgr(true);
                    }
                    else
                    {
                        // Without m_rd, the failure is reported as a recoverable render device
                        // creation error, using the exception's message.
                        mtucv(MessageSeverity.RecoverableError,
                                MessageType.RenderDeviceCreateFailed, this, ex.Message, ex.StackTrace, false, ex);
                    }
                }
            }

            // With m_rd present, mtten(false) runs and the state becomes mtvzj; otherwise the
            // state becomes mtvzi and mtvjd runs.
            if (this.m_rd != null)
            {
                this.m_rd.mtten(false);

                this.mtuub = wjugk.mtvzj;
            }
            else
            {
                this.mtuub = wjugk.mtvzi;
                mtvjd();
            }

            // Caches the XY view's segment info and the result of mtxmp on the view itself.
            if (this.m_viewXY != null)
            {
                this.m_viewXY.mtxxk = m_viewXY.GetGraphSegmentInfo();
                this.m_viewXY.mtxxm = m_viewXY.mtxmp();
            }

            // mtvcq runs only if no render pass has cleared mtuxj in the meantime.
            if (!this.mtuxj)
            {
                mtvcq();
            }
        }

        /// <summary>
        /// *internal* Handle KeyboardFocusChanged of parent control of imagearea. 
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void mtvxw(object sender, KeyboardFocusChangedEventArgs e)
        {
            e.Handled = this.mtvad;
            this.mtvad = false;
        }

        /// <summary>
        /// *internal* Handle KeyDown of parent control of imagearea. 
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void mtvxx(object sender, KeyEventArgs e)
        {
            this.mtvad = false;
        }

        /// <summary>
        /// *internal* Handle KeyUp of parent control of imagearea.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void mtvxy(object sender, KeyEventArgs e)
        {
            // Reset our flag if Tab is pressed.
            if (e.Key == Key.Tab || e.Key == Key.System)
            {
                this.mtvad = false;
            }
            else
            {
                this.mtvad = true;
            }
        }

        /// <summary>
        /// The three modifier flags check the current global Keyboard.Modifiers and not the key in
        /// e. HasFlag is also true when other modifiers are held, so Ctrl+Shift matches both the
        /// Control and the Shift case. Any other flag is compared with the key in e after
        /// conversion through jjkrh.mttls.
        /// </summary>
        private bool mtvxz(KeyEventArgs e, jjkrv keyFlags)
        {
            switch (keyFlags)
            {
                case jjkrv.mttmx:
                    return (Keyboard.Modifiers.HasFlag(ModifierKeys.Alt));

                case jjkrv.mttmy:
                    return (Keyboard.Modifiers.HasFlag(ModifierKeys.Control));

                case jjkrv.mttmz:
                    return (Keyboard.Modifiers.HasFlag(ModifierKeys.Shift));

                default:
                    return (keyFlags == jjkrh.mttls(e.Key));
            }
        }

        /// <summary>
        /// Builds the image surface that shows frames from m_rd; nothing happens when m_rd is
        /// missing. The Image element is created once, placed at the top left with no stretch, so
        /// the bitmap is shown at its pixel size.
        /// </summary>
        internal void mtvya()
        {
            if (this.m_rd == null)
            {
                return;
            }

            if (this.mtvab == null)
            {
                this.mtvab = new System.Windows.Controls.Image();
                this.mtvab.MinWidth = this.MinWidth;
                this.mtvab.MinHeight = this.MinHeight;
                this.mtvab.HorizontalAlignment = System.Windows.HorizontalAlignment.Left;
                this.mtvab.VerticalAlignment = System.Windows.VerticalAlignment.Top;
                this.mtvab.Stretch = System.Windows.Media.Stretch.None;
            }

            // Any previous surface is detached from m_rd and from the Image before the replacement
            // is made.
            if (this.mttuc != null)
            {
                this.m_rd.muefe(null);
                this.mtvab.Source = null;
            }

            // The surface size is the two values multiplied by 96; for example, mtuui = 2 and
            // mtuuj = 3 give 192 by 288.
            this.mttuc =
                new ElvaRo.RenderingEngine.D3DImageCopy(
                    this.mtuui * 96,            // Because DPI = 96
                    this.mtuuj * 96);           // Because DPI = 96

            this.mtvab.Source = this.mttuc;

            this.m_rd.muefe(this.mttuc);

            // When a canvas already exists, this chart's Image is removed. Then the first Image
            // child whose Tag equals the decoded string is removed. The loop resets i for children
            // that do not match, so a non-matching Image is never removed.
            if (this.mtvac != null)
            {
                if (this.mtvac.Children.Contains(this.mtvab))
                {
                    this.mtvac.Children.Remove(this.mtvab);
                }

                if (this.mtvac.Children != null)
                {
                    System.Windows.Controls.Image i = null;
                    foreach (object obj in this.mtvac.Children)
                    {
                        if (obj is System.Windows.Controls.Image)
                        {
                            i = obj as System.Windows.Controls.Image;
                            if ((string)i.Tag == jjkxj.mudtt(96807))
                            {
                                break;
                            }
                            else
                            {
                                i = null;
                            }
                        }
                    }

                    if (i != null)
                    {
                        this.mtvac.Children.Remove(i);
                    }
                }
            }
            else
            {
                // Otherwise a new canvas is created; the background sync below applies to both
                // cases.
                this.mtvac = new System.Windows.Controls.Canvas();
            }

            if (this.mtvac.Background != this.Background)
            {
                this.mtvac.Background = this.Background;
            }

            // The Image is added last, so it is drawn above the other canvas children that share
            // its z-index. The canvas then becomes the control's content.
            this.mtvac.Children.Add(this.mtvab);
            this.Content = this.mtvac;
        }

        /// <summary>
        /// Sets the render state to mtvzj.
        /// </summary>
        private void mtvyb(object sender, EventArgs e)
        {
            this.mtuub = wjugk.mtvzj;
        }

        /// <summary>
        /// Both overloads pass the event's manipulators to mtvyd so that started and delta events
        /// give points the same way.
        /// </summary>
        private PointFloat[] mtvyc(ManipulationStartedEventArgs r)
        {
            return mtvyd(r.Manipulators.GetEnumerator());
        }

        private PointFloat[] mtvyc(ManipulationDeltaEventArgs r)
        {
            return mtvyd(r.Manipulators.GetEnumerator());
        }

        /// <summary>
        /// Copies the manipulators into a list and reads each one's touch point relative to this
        /// control. Each point is mapped through mtviv and narrowed to float. With no manipulators
        /// the result is an empty array.
        /// </summary>
        private PointFloat[] mtvyd(System.Collections.Generic.IEnumerator<IManipulator> ie)
        {
            var liManipulator = new List<IManipulator>(2);

            ie.Reset();
            while (ie.MoveNext())
            {
                liManipulator.Add(ie.Current);
            }

            var li = new List<PointFloat>(2);

            if (0 < liManipulator.Count)
            {
                foreach (var touchDevice in liManipulator)
                {
                    TouchPoint pt = ((TouchDevice)touchDevice).GetTouchPoint(this);
                    var p = mtviv(pt);
                    li.Add(new PointFloat((float)p.X, (float)p.Y));
                }
            }

            return li.ToArray();
        }

        /// <summary>
        /// Stores up to two touch points in mtuwf[0] and mtuwf[1]. With exactly one touch only
        /// mtuwf[0] is updated and mtuwf[1] keeps its earlier value. The line angle between the
        /// first two points is returned in degrees; with fewer than two touches, or none, the
        /// result is NaN.
        /// </summary>
        private double mtvye(ManipulationDeltaEventArgs r)
        {
            System.Collections.Generic.IEnumerator<IManipulator> ie = r.Manipulators.GetEnumerator();

            var liManipulator = new List<IManipulator>(2);

            ie.Reset();
            while (ie.MoveNext())
            {
                liManipulator.Add(ie.Current);
            }

            var retAngle = double.NaN;

            var count = liManipulator.Count;
            if (0 < count)
            {
                if (2 <= count)
                {
                    count = 2;
                }

                for (int i = 0; i < count; i++)
                {
                    TouchPoint pt = ((TouchDevice)liManipulator[i]).GetTouchPoint(this);
                    var p = mtviv(pt);

                    this.mtuwf[i].X = (float)p.X;
                    this.mtuwf[i].Y = (float)p.Y;
                }

                if (2 == count)
                {
                    retAngle = MathRoutines.RadiansAsDegrees(MathRoutines.CalcAngleOfLineVectorDouble(jjkrh.mtrcw(this.mtuwf[0]), jjkrh.mtrcw(this.mtuwf[1])));
                }
            }

            return retAngle;
        }

        /// <summary>
        /// Makes this chart the manipulation container, so manipulation positions and deltas are
        /// relative to the chart. The start is logged with a timestamp.
        /// </summary>
        protected override void OnManipulationStarting(ManipulationStartingEventArgs e)

        {
            jjkvi.mtxfi(jjkxj.mudtt(96829), new object[] { System.DateTime.Now.ToString(jjkxj.mudtt(96794)) });
            e.ManipulationContainer = this;
            
            base.OnManipulationStarting(e);
        }

        /// <summary>
        /// After the base handler runs, every gesture field is reset for the new gesture. mtuwm
        /// goes to 0 and mtuwn to 1, mtvae and mtvaf are cleared, mtuwo is restarted, mtvag is set
        /// to (1,1) and mtuvw to (0,0). Each starting touch point is logged.
        /// </summary>
        protected override void OnManipulationStarted(ManipulationStartedEventArgs e)
        {            
            // Make sure the base class event handler is called.
            base.OnManipulationStarted(e);

            jjkvi.mtxfi(jjkxj.mudtt(96864), new object[] { System.DateTime.Now.ToString(jjkxj.mudtt(96844)) });
            this.mtuwk = true;
            this.mtuwl = true;
            this.mtuwm = 0.0f;
            this.mtuwn = 1.0f;
            this.mtvae = false;
            this.mtvaf = false;
            this.mtuwo.Restart();
            mtvag.X = 1.0d; mtvag.Y = 1.0d;
            mtuvw.X = 0.0f; mtuvw.Y = 0.0f;

            PointFloat[] pts = mtvyc(e);
            for (int i = 0; i < pts.Length; i++)
            {
                jjkvi.mtxfi(jjkxj.mudtt(96850), new object[] { System.DateTime.Now.ToString(), i, pts[i] });
            }

            this.mtuwh = false;

            // Only when the active view is the XY view is its mtyaq hook called at gesture start.
            if (this.m_chartType == ActiveView.ViewXY)
            {
                this.m_viewXY.mtyaq();
            }
        }

        /// <summary>
        /// Stores the average of the points in mtuvr and mtuvs, truncated toward zero. For example,
        /// (10,20) and (15,25) average to (12.5,22.5) and are stored as 12 and 22.
        /// </summary>
        private void mtvyf(ElvaRo.RenderingDefinitions.PointFloat[] li)
        {
            float fSumX = 0.0f;
            float fSumY = 0.0f;

            for (int i = 0; i < li.Length; i++)
            {
                fSumX += li[i].X;
                fSumY += li[i].Y;
            }

            this.mtuvr = (int)(fSumX / li.Length);
            this.mtuvs = (int)(fSumY / li.Length);
        }

        /// <summary>
        /// mtvbl runs first. If mtvae was never set during the gesture, the completion is cancelled
        /// instead of being passed to the base handler. Either way the chart is refreshed through
        /// mtvhi with flags 0.
        /// </summary>
        protected override void OnManipulationCompleted(ManipulationCompletedEventArgs e)
        {
            jjkvi.mtxfi(jjkxj.mudtt(96911), new object[] { System.DateTime.Now.ToString(jjkxj.mudtt(97005)) });
           
            this.mtvbl();

            if (!this.mtvae)
            {
                jjkvi.mtxfi(jjkxj.mudtt(97011), new object[] { System.DateTime.Now.ToString(jjkxj.mudtt(97005)) });
                e.Cancel();
            }
            else
            {
                jjkvi.mtxfi(jjkxj.mudtt(97597), new object[] { System.DateTime.Now.ToString(jjkxj.mudtt(97005)) });
                base.OnManipulationCompleted(e);
            }

            this.mtvhi(this, this, 0, "");
        }

        /// <summary>
        /// Inertia is given only to gestures that set mtvae. Translation and rotation start from
        /// the measured velocities and slow down at cdDIT. Expansion is set up so that it adds no
        /// change.
        /// </summary>
        private void mtvyg(object sender, ManipulationInertiaStartingEventArgs e)
        {
            jjkvi.mtxfi(jjkxj.mudtt(97557), new object[] { System.DateTime.Now.ToString(jjkxj.mudtt(97609)) });

            if (!this.mtvae)
            {
                // do nothing, cancel the manipulation (aka no inertia)
                e.Cancel();
            }
            else
            {
                // define the inertia behavior of the translation deceleration
                e.TranslationBehavior = new InertiaTranslationBehavior
                {
                    InitialVelocity = e.InitialVelocities.LinearVelocity,
                    DesiredDeceleration = LanneRen.cdDIT
                };

                // define the inertia behavior of the rotation deceleration
                e.RotationBehavior = new InertiaRotationBehavior
                {
                    InitialVelocity = e.InitialVelocities.AngularVelocity,
                    DesiredDeceleration = LanneRen.cdDIT
                };

                // no scale transform is applied anyway, but this shows you can control this as well              
                e.ExpansionBehavior = new InertiaExpansionBehavior
                {
                    // 1 is no scale transform and no expansion velocity
                    // setting 0 would collapse the element and setting > 1 would expand it
                    InitialRadius = 1.0d,
                    InitialVelocity = new Vector(0, 0),
                    DesiredDeceleration = 0.0d,
                    DesiredExpansion = new Vector(0, 0)
                };

                // Marks that inertia was set up for the current gesture; OnManipulationStarted
                // clears this mark again.
                this.mtvaf = true;
            }
        }
    }
}
