// Joined from 015_ElvaRo/src/ElvaRo/WPF/Charting/TextureWrapMode.cs (this flavour holds no copy), adapted to ElvaRo.WPF.BindableCharting.
// TextureWrapMode: joined from 008_ElvaRo/src/ElvaRo/WinForms/Charting/TextureWrapMode.cs (the 008_ElvaRo flavour's copy); 015 and 023 hold none.
// TextureWrapMode: joined from 018_ElvaRoWPFChartingMVVM/src/Enums.2.cs (the 018_ElvaRoWPFChartingMVVM flavour's copy); 008 and 011 hold none.
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System;

namespace ElvaRo.WPF.BindableCharting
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
