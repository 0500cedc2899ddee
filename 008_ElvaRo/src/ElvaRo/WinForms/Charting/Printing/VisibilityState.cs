// VisibilityState: used by Preview.ApplySettings, which tests each flag with HasFlag to show the preview dialog's
// orientation, margins, format and option groups.
using System;

namespace ElvaRo.WinForms.Charting.Printing
{
    [Flags]
    internal enum VisibilityState
    {
        None = 0,
        Orientation = 1,
        Margins = 2,
        Format = 4,
        Options = 8
    }
}
