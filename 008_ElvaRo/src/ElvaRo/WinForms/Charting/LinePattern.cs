// LinePattern: the WinForms chart's public members take this type; the core's one is internal.
using System.ComponentModel;

namespace ElvaRo.WinForms.Charting
{
    /// <summary>
    /// Line patterns.
    /// </summary>
    [Description("Line patterns.")]
    public enum LinePattern
    {
        /// <summary>
        /// Solid line.
        /// </summary>
        [Description("Solid line.")]
        Solid = unchecked((int)0xffffffff),
               
        /// <summary>
        /// Dot line.
        /// </summary>
        [Description("Dot line.")]
        Dot = 252645135,        

        /// <summary>
        /// Dash line.
        /// </summary>
        [Description("Dash line.")]
        Dash = 65535,        

        /// <summary>
        /// Dash-dot line.
        /// </summary>
        [Description("Dash-dot line.")]
        DashDot = 67092528,        

        /// <summary>
        /// Small dot line.
        /// </summary>
        [Description("Small dot line.")]
        SmallDot = 1431655765,
        FineDot = Dot,
        DotDotDot = Dot        
    }
}
