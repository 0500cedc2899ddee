using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System;

namespace ElvaRo.WinForms.Charting
{
    /// <summary>
    /// Numbering starts at 1, so default(TextureWrapMode) is 0 and matches no named member; set a
    /// value explicitly.
    /// </summary>
    public enum TextureWrapMode : int
    {
        Wrap = 1,
        Mirror = 2,
        Clamp = 3,
        Border = 4,
        MirrorOnce = 5
    }
}
