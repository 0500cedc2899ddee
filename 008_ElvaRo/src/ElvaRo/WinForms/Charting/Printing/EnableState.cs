// EnableState: used by Preview.ApplySettings, which tests each flag with HasFlag to set the preview dialog's check boxes and
// radio buttons.
using System;

namespace ElvaRo.WinForms.Charting.Printing
{
    [Flags]
    internal enum EnableState
    {
        None = 0,
        Portrait = 1,
        Bitmap = 2,
        KeepAspectRatio = 4,
        BackgroundFill = 8,
        GraphFill = 16,
        DoubleResolution = 32
    }
}
