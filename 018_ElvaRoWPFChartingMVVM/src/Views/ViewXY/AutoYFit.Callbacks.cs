/*
 * Drives the periodic refit: a DispatcherTimer raises a child-property change on every tick, and
 * the Enabled callback starts or stops it. The dependency-property callbacks copy each new value
 * into its matching internal field, so those fields mirror the public properties. Callbacks that
 * touch the timer expect it to exist already: the constructors create it through InitTimer, and
 * deserialization builds it again.
 */
namespace ElvaRo.WPF.ChartingMVVM.Views.ViewXY
{
    using System;
    using System.Runtime.Serialization;
    using System.Windows;
    using System.Windows.Threading;

    /// <summary>
    /// Auto Y scale fit options.
    /// </summary>
    public partial class AutoYFit
    {
        /// <summary>
        /// Creates the timer only once and wires its Tick; the interval is left to the Enabled and
        /// UpdateInterval callbacks, and the timer is not started here.
        /// </summary>
        private void InitTimer()
        {
            if (this._timer == null)
            {
                this._timer = new DispatcherTimer();
                this._timer.Tick += this.TimerTick;
            }
        }

        /// <summary>
        /// Dispose
        /// </summary>
        /// <param name="disposing">disposing</param>
        protected override void Dispose(bool disposing)
        {
            // Only a managed dispose stops the timer and unhooks Tick, so no further ticks reach
            // this node.
            if (disposing)
            {
                if (this._timer != null)
                {
                    this._timer.Stop();
                    this._timer.Tick -= this.TimerTick;
                }
            }

            // The flag and timer reference are cleared on both paths, so the node reads as
            // disabled after disposal.
            this.m_bEnabled = false;
            this._timer = null;
            base.Dispose(disposing);
        }

        private void TimerTick(object sender, EventArgs e)
        {
            // Each tick reports this node as changed to itself; this is the only work the timer
            // triggers.
            this.ChildPropertyChanged(this, this, 8, "");
        }

        public override string ToString()
        {
            return "";
        }

        /// <summary>
        /// After deserialization timer need to be created explicitly
        /// </summary>
        /// <param name="context">Streaming Context</param>
        [OnDeserialized]
        protected void OnDeserialized(StreamingContext context)
        {
            // Serialization skips the field and the constructors, so the timer has to be built
            // here. Its interval is set here, and it is started again if it was enabled.
            this._timer = new DispatcherTimer();
            this._timer.Tick += this.TimerTick;
            // The uint milliseconds are cast to int, so the default 100 gives a 0.1 s interval.
            this._timer.Interval = new TimeSpan(0, 0, 0, 0, (int)this.m_uiUpdateIntervalMs);
            if (this.m_bEnabled)
            {
                this._timer.Start();
            }
        }

        private static void EnabledPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            AutoYFit temp = (AutoYFit)d;
            bool enabled = (bool)e.NewValue;

            // Compared with the mirror field, not the old property value, so setting the current
            // state again neither restarts the timer nor redraws.
            if (temp.m_bEnabled == enabled)
            {
                return;
            }

            temp.m_bEnabled = enabled;

            // Refreshed before Start so an interval set while disabled takes effect, e.g. 250
            // gives a tick every 0.25 s.
            temp._timer.Interval = new TimeSpan(0, 0, 0, 0, (int)temp.m_uiUpdateIntervalMs);

            if (temp.m_bEnabled)
            {
                temp._timer.Start();
            }
            else
            {
                temp._timer.Stop();
            }

            // Requests one redraw on each real change, so switching off also repaints.
            temp.InvalidateChart(0, null);
        }

        private static void TargetAllYAxesPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            AutoYFit temp = (AutoYFit)d;
            bool targetAllYAxes = (bool)e.NewValue;
            // Only the field is updated; no timer or redraw work follows.
            temp.m_bTargetAllYAxes = targetAllYAxes;
        }

        private static void MarginPercentsPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            AutoYFit temp = (AutoYFit)d;
            double value = (double)e.NewValue;
            temp.m_dMarginPercent = value;
        }

        private static void UpdateIntervalPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            AutoYFit temp = (AutoYFit)d;
            temp.m_uiUpdateIntervalMs = (uint)e.NewValue;
            // Applied to the timer at once, so a running timer picks up the new period without
            // toggling Enabled.
            temp._timer.Interval = new TimeSpan(0, 0, 0, 0, (int)temp.m_uiUpdateIntervalMs);
        }

        private static void ThoroughPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            AutoYFit temp = (AutoYFit)d;
            temp.m_bThorough = (bool)e.NewValue;
        }

        /// <summary>
        /// Clamps margins to 0 through 50 percent before the change callback sees them: -3 becomes
        /// 0, 75 becomes 50, 12.5 is kept; NaN fails both tests and passes unchanged.
        /// </summary>
        private static object CorrectMarginPercentsValue(DependencyObject obj, object value)
        {
            double val = (double)value;
            if (val < 0.0)
            {
                val = 0.0;
            }
            else if (val > 50.0)
            {
                val = 50.0;
            }

            return val;
        }
    }
}
