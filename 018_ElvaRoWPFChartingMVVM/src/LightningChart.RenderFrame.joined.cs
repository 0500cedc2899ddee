// Chart members that LightningChart.3 (RenderFrame's export and event passes) reads and no part of this flavour declares.
// ChangedSizeRenderingOldValues: joined from 016 LanneRen.30.cs :61 (the values an export at another size restores), its
// members under the names RenderFrame reads, in 016's declaration order (RenderingOptimization = amygo, Width/Height =
// amuts/amutt, Margin = amygp, UpdateType = amygq, NeedToStartDrawTimer = amygr, SavingToFile = amygs, GDIRendering = amygt,
// FileName = amygu, AntialiasOptions = amygv; 016 LanneRen.3 :996-1024 reads them at the same statements); internal, as the
// chart's field of this type is. (The save result RenderFrame writes is saveSucceeded, LanneRen_Draw: 016 m_bSaveFileSuccess.)
// dcnem: written from its callers (LightningChart.3 :1018-1024): the closure 016 LanneRen.3 :947-948 forms over a local
// ManualResetEvent for `() => mre.Set()` (amykn = the event, amyko = the action that sets it).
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
