// Chart members that LightningChart.RenderFrame (RenderFrame's export and event passes) reads.
// ChangedSizeRenderingOldValues: the values an export at another size restores, under the names RenderFrame reads
// (RenderingOptimization = amygo, Width/Height = amuts/amutt, Margin = amygp, UpdateType = amygq, NeedToStartDrawTimer =
// amygr, SavingToFile = amygs, GDIRendering = amygt, FileName = amygu, AntialiasOptions = amygv); internal, as the chart's
// field of this type is. (The save result RenderFrame writes is saveSucceeded, LanneRen_Draw.)
// dcnem: the closure that LightningChart.RenderFrame :1018-1024 forms over a local ManualResetEvent for `() => mre.Set()`
// (amykn = the event, amyko = the action that sets it).
using System.Windows;
using BitmapAntialiasOptions = ElvaRo.WPF.BindableCharting.BitmapAntialiasOptions;

namespace ElvaRo.WPF.ChartingMVVM
{
    public sealed partial class LightningChart
    {
        internal class ChangedSizeRenderingOldValues
        {
            public Maps.Map.RenderingOptimization amygo;
            public int amuts, amutt;
            public Thickness amygp;

            public ChartUpdateTypes amygq;

            public bool amygr;

            public bool amygs;
            public bool amygt;
            public string amygu;
            public BitmapAntialiasOptions amygv;
        }

        private sealed class dcnem
        {
            internal System.Threading.ManualResetEvent amykn;

            internal void amyko()
            {
                amykn.Set();
            }
        }
    }
}
