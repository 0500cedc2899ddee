using System;

namespace ElvaRo.WinForms.Charting
{
    public class MultiTouchEventArgs : EventArgs
    {
        public LightningChart Chart;
    }
}
