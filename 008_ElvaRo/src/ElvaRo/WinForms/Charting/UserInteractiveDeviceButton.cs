using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System;

namespace ElvaRo.WinForms.Charting
{
    /// <summary>
    /// Flags enum: each member is a separate bit, so several buttons combine with bitwise OR, for
    /// example Primary | Secondary gives 0x3; None (0) means no button.
    /// </summary>
    [Flags]
    public enum UserInteractiveDeviceButton
    {
        None = 0,
        Primary = 0x1,
        Secondary = 0x2,
        Tertiary = 0x4,
        Other1 = 0x8,
        Other2 = 0x10,
        Barrel = 0x20,
        /// <summary>
        /// NotRecognized takes its own bit (0x40), so it can be set together with recognised
        /// buttons.
        /// </summary>
        NotRecognized = 0x40
    }
}
