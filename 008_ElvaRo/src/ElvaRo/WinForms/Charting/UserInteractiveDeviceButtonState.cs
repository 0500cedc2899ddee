using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System;

namespace ElvaRo.WinForms.Charting
{
    public enum UserInteractiveDeviceButtonState
    {
        /// <summary>
        /// Implicit numbering: Pressed is 0, Released is 1.
        /// </summary>
        Pressed,
        Released
    }
}
