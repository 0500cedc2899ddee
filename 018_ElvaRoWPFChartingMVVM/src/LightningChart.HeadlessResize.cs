// ChartPropertiesChanged: the Width/Height metadata override that the chart's static constructor (LightningChart.cs)
// registers; it resizes through OnResizeInternal (LanneRen.InputAndLifetime).
// mtvjh(int, bool): the static report HighLowSeriesBase :450 calls when device data outlives the renderer; it does nothing.
using System;
using DpiHelper = ElvaRo.WPF.BindableCharting.DpiHelper;

namespace ElvaRo.WPF.ChartingMVVM
{
    public sealed partial class LightningChart
    {
        internal static void mtvjh(int SkipLevel = 1, bool files = true)
        {
        }

        static void ChartPropertiesChanged(System.Windows.DependencyObject d, System.Windows.DependencyPropertyChangedEventArgs e)
        {
            LightningChart instance = d as LightningChart;
            if (instance != null && instance.m_bHeadlessMode)
            {
                // An auto (NaN) width or height has no pixel size, so a headless resize is skipped
                // until both are set.
                if (double.IsNaN(instance.Width) || double.IsNaN(instance.Height))
                    return;
                if (e.Property == WidthProperty || e.Property == HeightProperty)
                {
                    // The size in device-independent units is converted to pixels separately for
                    // each axis, because the X and Y DPI factors can differ.
                    instance.OnResizeInternal(DpiHelper.DipToPx(instance.Width, true), DpiHelper.DipToPx(instance.Height, false), false);
                }
                else
                    throw new ArgumentException("Size changed event detected with unidentified source.");
            }
        }
    }
}
