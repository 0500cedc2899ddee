// RendererDeviceType: the WinForms chart's public members take this type; the core's one is internal.
using Microsoft.Win32;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using System.Resources;
using System.Runtime.InteropServices;
using System;

namespace ElvaRo.WinForms.Charting
{
    /// <summary>
    /// Rendering device type.
    /// </summary>
    [Description("Rendering device type.")]
    public enum RendererDeviceType
    {
        /// <summary>
        /// Auto is the first member, value 0, so an unset RendererDeviceType means automatic
        /// selection.
        /// </summary>
        Auto,
        AutoPreferD9,
        AutoPreferD11,
        HardwareOnlyD9,
        SoftwareOnlyD9,
        HardwareOnlyD11,
        SoftwareOnlyD11,
        /// <summary>
        /// None is the last member, value 7. Adding members before it would change its number.
        /// </summary>
        None
    }
}
