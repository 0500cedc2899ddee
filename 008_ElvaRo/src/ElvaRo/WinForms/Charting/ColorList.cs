using System;
using System.Collections.Generic;
using System.Drawing;

namespace ElvaRo.WinForms.Charting
{
    /// <summary>
    /// List of Colors
    /// </summary>
    [Serializable]
    public class ColorList : List<Color>
    {
        /// <summary>
        /// Parameterless constructor, so the list can be created empty and filled later.
        /// </summary>
        public ColorList() { }
    }
}
