/*
 * Supports Freezable cloning: a fresh AutoYFit is created, then given its own timer with the
 * source's interval and running state, because the timer is not a dependency property.
 */
namespace ElvaRo.WPF.ChartingMVVM.Views.ViewXY
{
    using System.Windows;
    using System.Windows.Threading;

    // Copy (clone) operation and related private methods.
    public partial class AutoYFit
    {
        protected override Freezable CreateInstanceCore()
        {
            return new AutoYFit();
        }

        protected override void ClonePrivates(Freezable sourceFreezable)
        {
            base.ClonePrivates(sourceFreezable);
            var source = sourceFreezable as AutoYFit;

            this._timer = new DispatcherTimer();
            this._timer.Interval = source._timer.Interval;
            this._timer.Tick += this.TimerTick;
            // Setting IsEnabled starts the copy's timer when the source's is running.
            this._timer.IsEnabled = source._timer.IsEnabled;
        }
    }
}
