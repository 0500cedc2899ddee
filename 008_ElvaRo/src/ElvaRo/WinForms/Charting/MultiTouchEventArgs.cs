// Written from its callers (LightningChart.25.cs): declared nowhere in any part; only what they use.
using System;

namespace ElvaRo.WinForms.Charting
{
    public class MultiTouchEventArgs : EventArgs
    {
        public LightningChart Chart;
    }
}
